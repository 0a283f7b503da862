/*
 * Drives the battle camera rig: the component's transform carries position and rotation, while its
 * first child camera carries field of view and a local offset. A separate look-at object, placed
 * under the Battle object when one exists, holds the point the camera faces. It moves along with
 * the camera, so later moves start from it. ZoomToFigure and Combo move the rig toward board cells
 * and attach a dolly-zoom component to the camera, and Revert picks a return path from the last
 * recorded zoom location. Every move is returned as a routine for the caller to run, and three
 * small behaviours at the end nudge the main camera each frame.
 */
using UnityEngine;
using System.Collections;
using BraleZo.ReversiD.Battles.Presentations;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;

public class CameraWork : MonoBehaviour
{
    public const float ZOOM_IN_TIME = 0.7f;
    public const float ZOOM_OUT_TIME = 0.6f;
    public const float COMBO_TIME = 0.6f;

    public static readonly float INIT_FOV = 15.6f;
    public static readonly Vector3 INIT_CAMERA_LOC = new Vector3(-48.4f, 123.3f, 48.4f);
    public static readonly Vector3 INIT_LOOKAT = new Vector3(-1.3f, 0f, 1.3f);

    public static readonly Vector3 PERSPECTIVE_LOC = new Vector3(-45.7f, 125.3f, 45.7f);
    public static readonly Vector3 PERSPECTIVE_LOOKAT = new Vector3(-1.3f, 0f, 1.3f);

    public static readonly float ZOOM_FOV = 26.2f;
    public static readonly Vector3 ZOOM_CAMERA_LOC = new Vector3(-50f, 1f, 50f);

    private GameObject curLookAtTrg;
    private Vector3 current;
    private DollyZoom dzoom;

    public static CameraWork Instance { get; private set; }
    public static Camera Camera { get; set; }
    public bool IsZoom { get; private set; }

    public CameraLayout Layout { get; private set; }

    void Awake()
	{
        Instance = this;
		// The rig expects its camera as the first child; Reset and every move use this static
		// reference.
		Camera = transform.GetChild(0).GetComponent<Camera>();
        curLookAtTrg = new GameObject("curLookAtTrg");

        GameObject battle = GameObject.Find("Battle");
        if (battle != null)
        {
            curLookAtTrg.transform.parent = battle.transform;
        }
	    curLookAtTrg.transform.position = INIT_LOOKAT;
	}

    void OnDestroy()
    {
        Instance = null;
        GameObject.Destroy(Camera);
        Camera = null;
        GameObject.Destroy(Layout);
        Layout = null;
    }

	// Use this for initialization
	void Start()
	{
		// Reset runs before the layout is added, and it aims from INIT_CAMERA_LOC at wherever the
		// look-at object currently sits.
		Reset();
        Layout = gameObject.AddComponent<CameraLayout>();
	}

    public void Reset()
    {
        Camera.fieldOfView = INIT_FOV;
        Camera.transform.localPosition = Vector3.zero;

        Camera.enabled = true;

        transform.position = INIT_CAMERA_LOC;
        Vector3 dir = curLookAtTrg.transform.position - transform.position;
        transform.localRotation = Quaternion.LookRotation(dir);
    }

    public void RegisterLayoutObj(ILayoutElement layoutObj)
    {
        // Registrations made before Start adds the layout are dropped silently.
        if (Layout == null)
        {
            return;
        }
        Layout.Register(layoutObj);
    }

    public void UnRegisterLayoutObj(ILayoutElement layoutObj)
    {
        if (Layout == null)
        {
            return;
        }
        Layout.UnRegister(layoutObj);
    }

    public IEnumerator Zoom_For_NoSkill()
    {
        yield return null;
    }

    public IEnumerator ZoomToFigure(Vector3 targetCellLoc)
    {
        // Recorded so that Revert takes the plain zoom-out path.
        current = ZOOM_CAMERA_LOC;

        IsZoom = true;

        Vector3 targetLookAt = targetCellLoc + new Vector3(0, 6.5f, 0);

        float dot = MathUtils.AngleVec2(targetCellLoc, ZOOM_CAMERA_LOC);

        // The clamp keeps the yaw offset applied below within plus or minus 40 degrees.
        dot = Mathf.Clamp(dot, -1, 1);

        // Takes the direction from the cell toward the zoom location, yaws it, stretches it to 50
        // units from the cell and sets it at height 5.2.
        Vector3 Dir = ZOOM_CAMERA_LOC - targetCellLoc;
        Dir = Quaternion.Euler(new Vector3(0, dot * 40f, 0)) * Dir;
        Dir.Normalize();
        Dir *= 50;
        Dir = targetCellLoc + Dir;
        Dir.y = 5.2f;

        // UpdateTo first snaps the rig to ZOOM_CAMERA_LOC, then slerps to the computed point while
        // looking 6.5 units above the cell; FOV is left to the dolly zoom.
        return Routine2.Parallel(AddDollyZoom(targetCellLoc, ZOOM_FOV, 0, 0.1f),
                                 UpdateTo(null, ZOOM_CAMERA_LOC, Dir, targetLookAt, ZOOM_IN_TIME));
    }

    public IEnumerator Combo(Vector3 primary, Vector3 secondary)
    {
        Vector3 center = Vector3.Lerp(primary, secondary, 0.5f);
        center.y = 7f;

        float dL = Vector3.Distance(transform.position, primary);
        float dR = Vector3.Distance(transform.position, secondary);

        Vector3 Dir;

        // The offset points toward whichever cell is nearer the camera. Example: with primary
        // (0,0,0), secondary (10,0,0) and primary nearer, Dir (-10,0,0) yawed 30 degrees becomes
        // about (-0.87,0,0.5); times 35 plus center (5,7,0) gives (-25.3,10,17.5) once the height
        // is set.
        if (dL < dR)
        {
            Dir = primary - secondary;
        }
        else
        {
            Dir = secondary - primary;
        }

        Quaternion qt = Quaternion.AngleAxis(30, Vector3.up);

        Dir = qt * Dir;

        Dir.Normalize();
        Dir *= 35;

        Dir = center + Dir;
        Dir.y = 10f; 

        // Any earlier dolly zoom is removed before the new one targets the secondary cell.
        return Routine2.Serial(RemoveDollyZoom(),
                               AddDollyZoom(secondary, 45f, 0f, 0.05f),
                               UpdateTo(null, null, Dir, center, COMBO_TIME) );
    }

    public IEnumerator Revert()
    {
        IsZoom = false;

        // Only an exact vector match picks a path; otherwise current is cleared and an empty
        // routine is returned.
        if (current == PERSPECTIVE_LOC)
        {
            return ToInitialLocationWithBounce();
        }
        else if (current == ZOOM_CAMERA_LOC)
        {
            return ToInitialLocation();
        }
        current = Vector3.zero;
        return Routine2.Empty();
    }

    private IEnumerator ToInitialLocationWithBounce()
    {
        Vector3? from = null;
        Vector3? from2 = null;
        // Start positions are captured in OnStart, when the tween begins, not when the routine is
        // built. easeInOutBack overshoots before it settles, and Reset then snaps FOV and aim to
        // the initial values.
        return Routine2.Serial(Tween.Create(0f, 1f, 0.5f, 0f, Easing.easeInOutBack)
                .OnStart(delegate
            {
                from = transform.position;
                from2 =  Camera.transform.localPosition;
            })
            .OnUpdate(delegate(float v)
            {
                transform.position = MathUtils.Vector3Lerp(from.Value, INIT_CAMERA_LOC, v);
                Camera.transform.localPosition = MathUtils.Vector3Lerp(from2.Value, Vector3.zero, v);
            })
            .ToRoutine(), 
            Routine2.Func(Reset)
        );
    }

    private IEnumerator ToInitialLocation(float? time = null)
    {
        time = time.HasValue ? time.Value : ZOOM_OUT_TIME;
        return Routine2.Serial(RemoveDollyZoom(),
                               UpdateTo(INIT_FOV, null, INIT_CAMERA_LOC, INIT_LOOKAT, (float)time));
    }

    private IEnumerator AddDollyZoom(Vector3 targetCellLoc, float fov, float delay, float speed)
    {
        // Deferred so the component is added only when the routine runs; dzoom keeps only the
        // latest one, which RemoveDollyZoom destroys.
        return Routine2.Func(delegate
        {
            dzoom = Camera.gameObject.AddComponent<DollyZoom>();
            dzoom.Target = targetCellLoc;
            dzoom.Exec(fov, delay, speed);
        });
    }

    private IEnumerator RemoveDollyZoom()
    {
        return Routine2.Func(delegate
        {
            if (dzoom != null)
            {
                GameObject.Destroy(dzoom);
            }
        });
    }

    private IEnumerator UpdateTo(float? fov, Vector3? stPosition, Vector3 newPosition, Vector3 lookAtTarget, float animTime)
    {
        if (stPosition.HasValue)
        {
            transform.position = stPosition.Value;
        }
        // Start values are read when the routine begins, so chained moves continue from where the
        // previous one stopped.
        Vector3 curLookAtTrgPos = curLookAtTrg.transform.position;
        Vector3 curPos = transform.position;
        Vector3 curPos_local = Camera.transform.localPosition;

        float fovBegin = Camera.fieldOfView;
        float t = 0f;

        while (t <= animTime)
        {
            // t/animTime runs from 0 to about 1 and is eased so that most of the motion happens
            // early.
            float zeroOne = EaseType.easeOutExpo(0, 1f, t / animTime);
            Vector3 v3d = Vector3.Lerp(curLookAtTrgPos, lookAtTarget, zeroOne);
            curLookAtTrg.transform.position = v3d;
            transform.position = Vector3.Slerp(curPos, newPosition, zeroOne);
            // Aiming at the interpolated point keeps the view turning smoothly instead of snapping
            // to the final target.
            transform.rotation = Quaternion.LookRotation(v3d - transform.position);

            // With no FOV given, the camera's FOV and local offset are left untouched.
            if (fov.HasValue)
            {
                Camera.fieldOfView = Mathf.Lerp(fovBegin, fov.Value, zeroOne);
                Camera.transform.localPosition = Vector3.Lerp(curPos_local, Vector3.zero, zeroOne);
            }
            t += Time.deltaTime;
            yield return null;
        }
        // The loop can stop with t just short of animTime, so the end values are written exactly
        // here.
        transform.position = newPosition;
        transform.rotation = Quaternion.LookRotation(lookAtTarget - newPosition);
        if (fov.HasValue)
        {
            Camera.fieldOfView = fov.Value;
        }
        curLookAtTrg.transform.position = lookAtTarget;
    }
}


class GoAhead : MonoBehaviour
{
    float delta = 0.01f;
    void Update()
    {
        // MoveTowards targets a point only 0.01 below, so each frame moves the main camera down
        // 0.01 however large delta grows.
        delta += 0.001f;
        Camera.main.transform.position = Vector3.MoveTowards(Camera.main.transform.position, Camera.main.transform.position + (new Vector3(0, -0.01f, 0)), delta);
    }
}

class GoAhead2 : MonoBehaviour
{
    void Update()
    {
        // Moves the main camera 0.03 units along its local-position z each frame.
        Vector3 pos = Camera.main.transform.localPosition;
        pos.z -= 0.03f;
        Camera.main.transform.localPosition = pos;
    }
}

class GoBack : MonoBehaviour
{
    float delta = 0.01f;
    void Update()
    {
        delta += 0.001f;
        // Mirrors GoAhead with the target 0.01 above, so the camera rises 0.01 each frame.
        Camera.main.transform.position = Vector3.MoveTowards(Camera.main.transform.position, Camera.main.transform.position - (new Vector3(0, -0.01f, 0)), delta);
    }
}
