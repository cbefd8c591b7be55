/*
 * Turns this object to face the MainCamera-tagged camera each frame, looking the camera up again
 * while it is missing.
 */
using UnityEngine;

namespace IxteTor.Battle
{
	public class TexLookAtCamera : MonoBehaviour {
		private GameObject cam;
		public bool IsXZAxisRotate;

		// Use this for initialization
		void Start () {
			
		}
		
		// Update is called once per frame
		void Update () {
			if(cam==null)
				cam= GameObject.FindGameObjectWithTag("MainCamera");
			if(cam==null)
				return ;
			if(IsXZAxisRotate){
				this.transform.LookAt(new Vector3(cam.transform.position.x,cam.transform.position.y,cam.transform.position.z));
			}else{
				// Keeps this object's own height in the target point, so it turns only around the
				// vertical axis.
				this.transform.LookAt(new Vector3(cam.transform.position.x,this.transform.position.y,cam.transform.position.z));
			}
		}
	}	
}
