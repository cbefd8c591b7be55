/*
 * Rotates target around z toward endEulerAngles and then raises onFinished. The rotation runs
 * either by device tilt after begin, or at a fixed fast rate after manualTrigger. begin shows a
 * lean indicator through Messenger and, when enabled, lets a SpriteTouch press call manualTrigger;
 * end undoes both and stops tilt rotation.
 */
using UnityEngine;

public class GravityLeanTool : MonoBehaviour {
    public Transform target;
    [Tooltip("限制的旋转角度（欧拉），左+，右-")]
    public float endEulerAngles;
    private bool _enableRotate = false;
    private float _endEulerAngles;
    private bool _isManualTrigger = false;
    public bool enableSpriteTouchTrigger = true;
    public event System.Action onFinished;

    void Start () {
        if (!target) {
            target = this.transform;
        }
        // Converts the limit to the 0–360 range that localEulerAngles.z reports, e.g. -30 becomes
        // 330.
        if (endEulerAngles < 0)
        {
            _endEulerAngles = 360f + endEulerAngles;
        }
        else {
            _endEulerAngles = endEulerAngles;
        }
	}
    private void showIndicator()
    {
        bool isleft = endEulerAngles < 0;
        Messenger.DispatchEvent<Vector3, bool>("EVENT_SHOW_LEAN", this.transform.position, isleft);
    }
    private void hideIndicator()
    {
        Messenger.DispatchEvent("EVENT_HIDE_LEAN");
    }
    private void onTouchDown()
    {
        manualTrigger();
    }

    /// <summary>
    /// 激活物理回弹
    /// </summary>
    public void begin()
    {
        showIndicator();
        _enableRotate = true;
        if (enableSpriteTouchTrigger)
        {
            SpriteTouch spriteTouch = this.GetComponent<SpriteTouch>();
            if (spriteTouch != null)
            {
                spriteTouch.onDown.AddListener(onTouchDown);
                spriteTouch.enabled = true;
            }
        }
    }

    /// <summary>
    /// 关闭物理回弹
    /// </summary>
    public void end()
    {
        if (enableSpriteTouchTrigger)
        {
            SpriteTouch spriteTouch = this.GetComponent<SpriteTouch>();
            if (spriteTouch != null)
            {
                spriteTouch.onDown.RemoveListener(onTouchDown);
            }
        }
        _enableRotate = false;
        hideIndicator();
    }
    /// <summary>
    /// 插值触发(瞬间触发)
    /// </summary>
    public void manualTrigger()
    {
        this.end();
        this._isManualTrigger = true;
    }
	
	// Update is called once per frame
	void Update () {
        if (_enableRotate)
        {
            // Tilt mode turns 80 degrees per second, and only while the device leans past 0.1
            // toward the configured side; a limit of 0 matches neither branch.
            float step = Time.deltaTime * 80f;
            if(Input.acceleration.x>0.1f && this.endEulerAngles<0)
            {
                target.Rotate(Vector3.back, step);
            }
            else if (Input.acceleration.x < -0.1f && this.endEulerAngles > 0)//左倾且被设置为右旋
            {
                target.Rotate(Vector3.forward, step);
            } 
            float diff = Mathf.Abs(target.localEulerAngles.z - _endEulerAngles);
            // Within 1 degree of the limit, the tool stops and reports completion.
            if (diff < 1)
            {
                this.end();
                if (this.onFinished != null) {
                    this.onFinished();
                }
            }
        }
        else if (_isManualTrigger)
        {
            // Turns 300 degrees per second the shorter way. For example, limit 330 and current 10
            // give a difference of 320, which is not below 180, so it rotates negatively through 0
            // down to 330.
            float step = Time.deltaTime * 300f;
            if (this._endEulerAngles - target.localEulerAngles.z > 0 && (this._endEulerAngles - target.localEulerAngles.z) < 180) {
                target.Rotate(Vector3.forward, step);
            }else{
                target.Rotate(Vector3.back, step);
            }
            float diff = Mathf.Abs(target.localEulerAngles.z - _endEulerAngles);
            // Uses a wider 2-degree tolerance than tilt mode; the flag is cleared before
            // onFinished, so the rotation stops.
            if (diff < 2)
            {
                this._isManualTrigger = false;
                this.end();
                if (this.onFinished != null)
                {
                    this.onFinished();
                }
            }
        }
	}
}
