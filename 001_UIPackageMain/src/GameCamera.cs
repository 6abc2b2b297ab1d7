using System.Collections.Generic;
using FairyGUI;
using UnityEngine;
using Utility.Math;
using TerrainSystem;
using Utility;

/// <summary>
/// Change the viewpoint(camera) of the game.
/// </summary>
public class GameCamera : MonoBehaviour
{
    #region Fields and properties
    /// <summary>
    /// Change the angle of view of the camera.
    /// </summary>
    public List<float> depressionAngle_List = new List<float>();

    /// <summary>
    /// Default camera depression_angle.
    /// </summary>
    public float default_DepressionAngle = 65;

    /// <summary>
    /// When the depression angle reaches this value, some layers chages
    /// to no-mask, and we can see the inside.
    /// </summary>
    public float throttleDepressionAngleToChangeLayer = 70;

    /// <summary>
    /// Point on the ground the camera looks at.
    /// </summary>
    public Vector3 focusPoint = Vector3.zero;

    /// <summary>
    /// Level of camera. The lower it is, the bigger the object is in the screen.
    /// </summary>
    public float height = 5f;

    /// <summary>
    /// Range of height.
    /// </summary>
    public Vector2 heightRange = new Vector2(2, 10);

    /// <summary>
    /// The degree of rotation should meet, horizontal angle.
    /// </summary>
    public float horizontalAngle;

    /// <summary>
    /// The degree of rotation when press on ↑↓←→, horizontal angle.
    /// </summary>
    public float rotateAngle = 45;

    /// <summary>
    /// The speed of camera moving.
    /// </summary>
    public float moveSpeed = 3f;

    public bool enableBoundaryMovement = true;

    /// <summary>
    /// Range shown of the camera projection on the terrain,(x,z)
    /// </summary>
    public Vector2 range_min, range_max;

    TerrainObject Terrain => Main.Terrain;
    public Vector2 ForwardDir2D => Vector3EX.XZ(transform.forward);

    new Camera camera;
    #endregion Fields and properties

    #region Calculating State
    int current_DepressionAngle_Index;
    /// <summary>
    /// Falls back to default_DepressionAngle when the list is empty or the index is out of range,
    /// so an empty list still gives a valid angle.
    /// </summary>
    public float DepressionAngle => depressionAngle_List.TryGet(current_DepressionAngle_Index, out var angle) ? angle : default_DepressionAngle;
    #endregion Calculating State

    #region Method
    void Start()
    {
        camera = GetComponent<Camera>();
        // Captures the inspector height so Reset can restore it later.
        startHeight = height;
    }

    void Update()
    {
        UpdatePos();

        //zoom
        if (!Stage.isTouchOnUI)
        {
            var mouseWheel = Input.mouseScrollDelta.y;
            // Scrolling up (positive delta) lowers the camera, which zooms in.
            height -= mouseWheel;
            height = Mathf.Clamp(height, heightRange.x, heightRange.y);
        }

        //move
        bool IsAtTopBoundary()
        {
            // Edge panning needs the mouse on the outermost pixel row or column, a focused window,
            // and both the component flag and the saved player option enabled.
            return Input.mousePosition.y >= Screen.height - 1 && Application.isFocused && enableBoundaryMovement && SaveCenter.MetaData.boundaryMovement;
        }

        bool IsAtBottomBoundary()
        {
            return Input.mousePosition.y <= 0 && enableBoundaryMovement && Application.isFocused && SaveCenter.MetaData.boundaryMovement;
        }

        bool IsAtRightBoundary()
        {
            return Input.mousePosition.x >= Screen.width - 1 && Application.isFocused && enableBoundaryMovement && SaveCenter.MetaData.boundaryMovement;
        }

        bool IsAtLeftBoundary()
        {
            return Input.mousePosition.x <= 0 && Application.isFocused && enableBoundaryMovement && SaveCenter.MetaData.boundaryMovement;
        }

        if (IsAtTopBoundary())
            MoveForward();
        if (IsAtBottomBoundary())
            MoveBack();
        if (IsAtLeftBoundary())
            MoveLeft();
        if (IsAtRightBoundary())
            MoveRight();
    }

    void UpdatePos()
    {
        // Horizontal distance from the focus point so that the camera sits at the given height and
        // looks down at DepressionAngle. Example: height 5 at 45 degrees gives length 5; at 65
        // degrees it gives about 2.33.
        var length = height / Mathf.Tan(DepressionAngle * Mathf.Deg2Rad);
        // Offsets backwards along the rotated horizontal direction and then up by height, so
        // horizontalAngle turns the camera around the focus point.
        var direction = Quaternion.Euler(0, horizontalAngle, 0) * Vector3.back * length + Vector3.up * height;
        transform.position = focusPoint + direction;
        //viewpoint the starting point
        transform.LookAt(focusPoint);
    }

    public void SwitchCameraDepressAngle()
    {
        // Prefix increment plus modulo cycles through the list and wraps to 0 after the last
        // entry. An empty list pins the index at 0, which makes DepressionAngle use the default.
        this.current_DepressionAngle_Index =
        (depressionAngle_List.Count == 0 ? 0 : ++this.current_DepressionAngle_Index
         % depressionAngle_List.Count);
    }

    /// <summary>
    /// Rotate Counterclockwise
    /// </summary>
    public void RotateCounterclockwise()
    {
        // Rotation is ignored while a battle is running.
        if (!Main.Game.Battle.InBattle)
        {
            horizontalAngle += rotateAngle;
        }
        
    }

    /// <summary>
    /// Rotate Clockwise
    /// </summary>
    public void RotateClockwise()
    {
        if (!Main.Game.Battle.InBattle)
        {
            horizontalAngle -= rotateAngle;
        }
        
    }

    public void MoveForward()
    {
        Move(moveSpeed * Time.deltaTime * Vector2.up);
    }

    public void MoveBack()
    {
        Move(moveSpeed * Time.deltaTime * Vector2.down);
    }

    public void MoveLeft()
    {
        Move(moveSpeed * Time.deltaTime * Vector2.left);
    }

    public void MoveRight()
    {
        Move(moveSpeed * Time.deltaTime * Vector2.right);
    }

    public void Move(Vector2 movement)
    {
        // Flattens the camera axes onto the ground plane and renormalises them, so the pan speed
        // does not depend on the depression angle.
        var camera_Forward = Vector3EX.SetY(transform.forward, 0).normalized;
        var cameraRight = Vector3EX.SetY(transform.right, 0).normalized;
        focusPoint += cameraRight * movement.x + camera_Forward * movement.y;
        var x = Mathf.Clamp(focusPoint.x, range_min.x, range_max.x);
        var z = Mathf.Clamp(focusPoint.z, range_min.y, range_max.y);
        // Keeps the focus point inside range_min/range_max (x and z) and on y = 0.
        focusPoint = new Vector3(x, 0, z);
    }

    public void Reset()
    {
        focusPoint = Vector3.zero;
        horizontalAngle = 0;
        current_DepressionAngle_Index = 0;
        height = startHeight;
    }

    public Ray ScreenMouseRay => camera.ScreenPointToRay(Input.mousePosition);

    public Vector2Int? GetMouseCoord()
    {
        // The plane passes through the terrain's origin height. A ray parallel to it or pointing
        // away fails and returns null.
        Plane plane = new Plane(Vector3.down, Terrain.transform.position);
        Ray ray = ScreenMouseRay;
        var hitSucceed = plane.Raycast(ray, out var distance);
        if (hitSucceed)
        {
            var ground = ray.GetPoint(distance);
            return Terrain.PositionToCoord(ground);
        }
        return null;
    }

    public Vector3 WorldToScreen(Vector3 worldPos)
    {
        return camera.WorldToScreenPoint(worldPos);
    }

    private float startHeight;

    #endregion Method
}
