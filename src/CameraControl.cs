/*
 * Moves the camera through a level. It starts on the object tagged Finish and glides to the player
 * over the first five seconds. After that it smoothly follows the player, shifted by pivotPoint,
 * which a mouse drag can move while the static bCanPan allows it. FixedUpdate reads the press
 * latched by Update, the held button and the cursor, then clears the latch.
 */
using UnityEngine;

public class CameraControl : MonoBehaviour {

    public Vector3 pivotPoint = Vector3.zero;
    public bool enableFollow = true;
    public bool faceLeft = true;
    public float panLimit = 10f;
    Vector2 vel;
    [HideInInspector]
    public static bool bCanPan = false;
    bool bPanning;
    bool panPressed;
    Vector3 v3StartPanPos;
    Vector3 v3PanningPrevPivotPos;
    GameObject player;
    Camera mainCamera;
    bool up, down, left, right;

    float levelStart;
    float journeyLength;
    // Use this for initialization
    void Start () {
        mainCamera = FindObjectOfType<Camera>();
        Vector3 finishPosition = GameObject.FindGameObjectWithTag("Finish").transform.position;
        mainCamera.transform.position = new Vector3(finishPosition.x, finishPosition.y, mainCamera.transform.position.z);
        levelStart = Time.time;
    }

    void OnDrawGizmos()
    {
    }

    // The press lasts one rendered frame, which may have no fixed step, so it is kept until the
    // next FixedUpdate reads it.
    void Update()
    {
        panPressed |= Input.GetMouseButtonDown(0);
    }

    void FixedUpdate()
    {
        GameObject player = GameObject.FindGameObjectWithTag("Player");
        float LEVEL_PAN_SECONDS = 5;
        float offset = 0.1f;
        if (Time.time - levelStart > LEVEL_PAN_SECONDS)
        {


            if(bCanPan && panPressed)
            {
                bPanning = true;
                // The world point under the cursor and the pivot are captured at press time; while
                // held, the pivot moves by the cursor's travel from that point, so dragging right
                // shifts the view left of the player.
                v3StartPanPos = mainCamera.ScreenToWorldPoint(Input.mousePosition);
                v3PanningPrevPivotPos = pivotPoint;
            }
            if (!Input.GetMouseButton(0))
            {
                bPanning = false;
            }
            if (bCanPan && bPanning)
            { 
                pivotPoint = v3PanningPrevPivotPos + (v3StartPanPos - mainCamera.ScreenToWorldPoint(Input.mousePosition));
            }

            float smoothTime = 0.7f;
            if (player != null)
            {
                Vector3 followPoint = player.transform.position + pivotPoint; 
                float posX = Mathf.SmoothDamp(mainCamera.transform.position.x, followPoint.x, ref vel.x, smoothTime);
                float posY = Mathf.SmoothDamp(mainCamera.transform.position.y, followPoint.y, ref vel.y, smoothTime);
                // offset is reset to 0.1 each step, so with faceLeft it becomes -0.1 and stays
                // negative for the block below too.
                if (faceLeft)
                {
                    offset *= -1;
                }
                mainCamera.transform.position = new Vector3(posX + offset, posY, mainCamera.transform.position.z);
            }
            // When not panning, this runs after the block above in the same step, so its damped
            // position is the one kept and the pivot drops back to zero.
            if (player != null && !bPanning)
            {
                pivotPoint = Vector3.zero;
                Vector3 followPoint = player.transform.position;
                float posX = Mathf.SmoothDamp(mainCamera.transform.position.x, followPoint.x, ref vel.x, smoothTime);
                float posY = Mathf.SmoothDamp(mainCamera.transform.position.y, followPoint.y, ref vel.y, smoothTime);
                mainCamera.transform.position = new Vector3(posX + offset, posY, mainCamera.transform.position.z);
            }
        }
        else
        {
            if (player != null)
            {
                Debug.Log((Time.time - levelStart) / LEVEL_PAN_SECONDS);
                // t = elapsed / 5, so at 2.5 seconds the camera sits halfway between the Finish
                // object and the player.
                Vector3 nextPos = Vector3.Lerp(GameObject.FindGameObjectWithTag("Finish").transform.position, player.transform.position, (Time.time - levelStart) / LEVEL_PAN_SECONDS);
                mainCamera.transform.position = new Vector3(nextPos.x, nextPos.y, mainCamera.transform.position.z);
            }
        }
        panPressed = false;
    }
	
}
