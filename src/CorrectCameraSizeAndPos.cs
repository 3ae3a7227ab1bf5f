/*
 * On Awake, sets the orthographic size and position of this object's camera, or of the main
 * camera, by aspect ratio, then activates the listed objects.
 */
using UnityEngine;

public class CorrectCameraSizeAndPos : MonoBehaviour
{
    void CorrectCameraSizeAndPosFunc(Camera cam)
    {
        float currentAspect = cam.aspect;

        // An aspect of 1.7 or more (16:9 is 1.78) gets 681; from 1.49 up to 1.7 (3:2 is 1.5, 16:10
        // is 1.6) gets 683; anything narrower gets 768.
        if (currentAspect >= 1.7f)//16:9
        {
            // The shift is added to the current position, while the narrow case resets x and y to
            // 0 and keeps z.
            cam.transform.position += new Vector3(CameraXShift, CameraYShift, 0);
            cam.orthographicSize = 681;
        }
        else if (currentAspect >= 1.49f)//3:2
        {
            cam.transform.position += new Vector3(CameraXShift, CameraYShift, 0);
            cam.orthographicSize = 683;
        }
        else//4:3
        {
            cam.transform.position = new Vector3(0, 0, cam.transform.position.z);
            cam.orthographicSize = 768;
        }
    }

    public float CameraXShift;
    public float CameraYShift;

    public bool CorrectThisCam;

    private void Awake()
    {
        if (this.CorrectThisCam)
        {
            this.CorrectCameraSizeAndPosFunc(transform.GetComponent<Camera>());
        }
        else
        {
            this.CorrectCameraSizeAndPosFunc(Camera.main);
        }

        if (this.SetActiveGameObjects != null && this.SetActiveGameObjects.Length > 0)
        {
            for (int curObjInd = 0; curObjInd < this.SetActiveGameObjects.Length; curObjInd++)
            {
                this.SetActiveGameObjects[curObjInd].SetActive(true);
            }
        }
    }

    public GameObject[] SetActiveGameObjects;
}
