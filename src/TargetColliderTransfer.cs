/*
 * Moves the Collider2D objects under source onto the matching transforms of target, after target
 * is placed where source is. StartSet does the move, GetRelativeParentPath builds each lookup
 * path, and Start, also run in edit mode, renames this object.
 */
using UnityEngine;

[ExecuteInEditMode]
public class TargetColliderTransfer : MonoBehaviour
{
    [Header("【替换Armature上面的collider，常见用于关卡内，动画替换过后需要进行的操作】")]
   [Header("【Source指已存在的，Target为新创建好的】")]
   public Transform source;
   public Transform target;

   // Start is called before the first frame update
   void Start()
   {
       name = "[TargetColliderTransfer]";
   }

   public void StartSet()
   {
       if (source==null)
       {
           return;
       }
       if (target == null)
       {
           return;
       }
      target.parent = source.parent;
      target.position = source.position;
      target.localScale = source.localScale;
      target.localRotation = source.localRotation;

      source.name += "_old";
      
      var cols = source.GetComponentsInChildren<Collider2D>();
      foreach (var col in cols)
      {
         var _key = GetRelativeParentPath(col.transform, source);
         var _target = target.Find(_key);
         if (_target !=null)
         {
            // The collider's whole object, children included, is reparented; unmatched colliders
            // stay under source.
            col.transform.parent = _target;
            Debug.Log("修改成功："+col.name);
         }
         else
         {
            Debug.Log("未找到: "+_key);
         }
      }
   }

   string GetRelativeParentPath(Transform child, Transform parent)
   {
       // Walks at most five levels up, matching the stop by name, and leaves out the child itself.
       // For example, source/A/B/Col gives A/B.
       int _index = 5;
       string _key = string.Empty;
       var _child = child;
       while (_index>0)
       {
           if (_child.parent.name != parent.name)
           {
               _key = _child.parent.name + "/" + _key;
               _child = _child.parent;
           }
           else
           {
               break;
           }

           _index--;
       }

       if (_key.Length > 0)
       {
           _key = _key.Substring(0, _key.Length - 1);
       }
       Debug.Log(_key);
       return _key;
   }
}
