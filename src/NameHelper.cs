/*
 * Inspector tool: when 开始更改 is ticked, it renames every direct child once and clears the flag.
 */
using UnityEngine;
[ExecuteInEditMode]
public class NameHelper : MonoBehaviour {
    public bool 开始更改;
    public string namePrefix = string.Empty;
    public bool 连续编号 = true;
    void Start () {
	}
	
	void Update () {
        if (开始更改)
        {
            开始更改 = false;
            for (int i = 0; i < transform.childCount; i++) {
                Transform item = transform.GetChild(i);
                if (连续编号)
                {
                    // Numbering starts at 1, so prefix Item gives Item1, Item2 and so on.
                    item.name = namePrefix + (i + 1);
                }
                else
                {
                    item.name = namePrefix;
                }
            }
            Debug.Log("更改完成");
        }
	}
}
