/*
 * Holds the virtual camera and sets its orthographic size in proportion to a scale: scale 1.5 with
 * the default 10 gives 15.
 */
using Cinemachine;
using UnityEngine;

public class CameraController : Singleton<CameraController>
{
    [SerializeField] CinemachineVirtualCamera virtualCam;
    public float orthoSizePerScale = 10f;

    public CinemachineVirtualCamera GetVirtualCam()
    {
        return virtualCam;
    }

    public void SetOrthorSizeCamera(float scale)
    {
        virtualCam.m_Lens.OrthographicSize = orthoSizePerScale * scale;
    }
}
