/*
 * Shows a multiplication question as an IMGUI label with three answer buttons and a Close button,
 * and reports the adult check only once. Awake sets the ParentalGateView flag in AppState. The
 * first answer or refusal clears that flag, raises the C# event, the Messenger event when one is
 * registered, and two PlayMaker events, then destroys the object.
 */
using System;
using UnityEngine;

/// <summary>
/// Контроллер UIView Parental Gate (компонент префаба "UI/ParentalGateUIView").
/// Пока UIView показан, в AppState установлен режим ParentalGateView.
/// Проверка взрослого: вопрос на умножение, ответ выбирается кнопкой; "Close" - отказ.
/// </summary>
public class BaseParentalGateController : MonoBehaviour
{
    public event Action<MonoBehaviour> parentalGateSuccessEvent;
    public event Action<MonoBehaviour> parentalGateRejectEvent;

    private int _a;
    private int _b;
    private int _shift;
    private bool _isClosed;

    protected virtual void Awake()
    {
        // Random.Range with ints leaves out the upper bound, so both factors are 3 to 9 and the
        // shift is 0 to 2.
        _a = UnityEngine.Random.Range(3, 10);
        _b = UnityEngine.Random.Range(3, 10);
        _shift = UnityEngine.Random.Range(0, 3);

        AppState.Instance.UIViewMode |= MageAppUIViewMode.ParentalGateView;
        Debug.Log("ParentalGate: " + _a + " x " + _b + " = ?");
    }

    protected virtual void OnGUI()
    {
        GUILayout.Label(_a + " x " + _b + " = ?");

        for (int i = 0; i < 3; i++)
        {
            // The offsets are -a, 0 and +a in an order rotated by _shift, and a is at least 3, so
            // exactly one button is right. Example: a=4, b=7, shift=1 gives 28, 32, 24.
            int answer = _a * _b + ((i + _shift) % 3 - 1) * _a;
            if (GUILayout.Button(answer.ToString()))
            {
                if (answer == _a * _b)
                {
                    SuccessParentalGate();
                }
                else
                {
                    RejectParentalGate();
                }
            }
        }

        if (GUILayout.Button("Close"))
        {
            RejectParentalGate();
        }
    }

    /// <summary>Проверка пройдена: действие разрешается</summary>
    private void SuccessParentalGate()
    {
        Close(parentalGateSuccessEvent, AppState.EventTypes.pgSuccess, AppState.PMEvents.pgSuccess);
    }

    /// <summary>Отказ: действие отменяется</summary>
    public void RejectParentalGate()
    {
        Close(parentalGateRejectEvent, AppState.EventTypes.pgReject, AppState.PMEvents.pgReject);
    }

    private void Close(Action<MonoBehaviour> gateEvent, string messengerEvent, string pmEvent)
    {
        // Only the first answer or refusal reports. Destroy takes effect at the end of the frame,
        // so any call before then is ignored here.
        if (_isClosed)
        {
            return;
        }
        _isClosed = true;

        AppState.Instance.UIViewMode &= ~MageAppUIViewMode.ParentalGateView;

        if (gateEvent != null)
        {
            gateEvent(this);
        }

        if (Messenger.eventTable.ContainsKey(messengerEvent))
        {
            Messenger.Broadcast(messengerEvent);
        }

        PlayMakerFSM.BroadcastEvent(pmEvent);
        PlayMakerFSM.BroadcastEvent(AppState.PMEvents.pgCloseUIView);

        Destroy(gameObject);
    }
}
