/*
 * Receives a level code as a string through PayBack and stores it in PlayerPrefs under a key
 * chosen by the code; codes other than 3, 4, 5 and 10 are only logged.
 */
using UnityEngine;

public class PayResult : MonoBehaviour
{
    private int m_ilevel;

    // Use this for initialization
    void Start()
    {
        m_ilevel = 0;
    }

    public void PayBack(string msg)
    {
        // int.Parse throws on text that is not an integer, so no key is written in that case.
        m_ilevel = int.Parse(msg);

        switch (m_ilevel)
        {
            case 3:
                PlayerPrefs.SetInt("Full3_Unchain", m_ilevel);
                break;
            case 4:
                PlayerPrefs.SetInt("Full4_Unchain", m_ilevel);
                break;
            case 5:
                PlayerPrefs.SetInt("Full5_Unchain", m_ilevel);
                break;
            case 10:
                PlayerPrefs.SetInt("Full_Unchain", m_ilevel);

                break;
            default:
                Debug.Log("PayBack :" + m_ilevel);
                break;
        }
    }

    // Update is called once per frame
    void Update()
    {
    }
}
