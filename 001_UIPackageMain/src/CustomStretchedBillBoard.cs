/*
 * Each played frame, turns the object so its forward axis points toward the main camera while its
 * local X axis stays on its parent's forward line, giving a stretched billboard. isShowLeft flips
 * that line, isShowBack flips the camera direction, and billboardAngle adds an X tilt afterward.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CustomStretchedBillBoard : MonoBehaviour
{
    public bool isShowBack;
    public bool isShowLeft;
    public float billboardAngle;

    void OnEnable()
    {
    }

    void OnDisable()
    {
    }

    void Update()
    {
        // ExecuteInEditMode makes Update run in the editor as well, but the rotation is applied
        // only in play mode.
        if(Application.isPlaying)
        {
            var cameraPos = Camera.main.transform.position;
            SitickToParentZAxisAndRotateTowardsCamera(cameraPos);
        }
    }

    void MyUpdate()
    {
    }

    /// <summary>
    /// Z becomes (Z·W)Z, the part of W along the parent axis, and W minus that is the part
    /// perpendicular to it. Because Z carries the sign of dotZW, both branches give an up vector
    /// along Cross(parent axis, perpendicular W).
    /// </summary>
    void SitickToParentZAxisAndRotateTowardsCamera(Vector3 cameraPos)
    {
        if(transform.parent == null)
        {
            return;
        }
        var Z = transform.parent.forward;
        if(isShowLeft)
        {
            Z = -Z;
        }
        var W = (cameraPos - transform.position).normalized;
        if(isShowBack)
        {
            W = -W;
        }
        float dotZW = Vector3.Dot(Z, W);
        float epsilon = 0.000001f;    // threshold of precision error of dot product
        // The camera lies almost on the parent axis, so the perpendicular part would be near zero
        // and the previous rotation is kept.
        if (Mathf.Abs(dotZW) >= 1 - epsilon)
        {
            return;
        }
        Z *= dotZW;
        W -= Z;
        if(dotZW > 0)
        {
            transform.rotation = Quaternion.LookRotation(W, Vector3.Cross(Z, W));
        }
        else
        {
            transform.rotation = Quaternion.LookRotation(W, Vector3.Cross(W, Z));
        }
        if(billboardAngle != 0)
        {
            var e = transform.eulerAngles;
            e.x += billboardAngle;
            transform.eulerAngles = e;
        }
    }
}
