/*
 * Turns an object into a food trigger: unless its parent already has a Rigidbody, Awake adds a
 * kinematic Rigidbody and a trigger BoxCollider set to 2 on x and y. Start then moves the object
 * onto the Default layer.
 */
using UnityEngine;
using System;

[System.Serializable]
public class FoodSource : MonoBehaviour {
    private Transform _transform;

    public virtual void Awake(){

        _transform = transform;
        bool needToAddRigidbody = true;
        
        if(_transform.parent && _transform.parent.GetComponent(typeof(Rigidbody))){
            needToAddRigidbody = false;
        }
        
        if(needToAddRigidbody){
            Rigidbody rb = (Rigidbody)_transform.gameObject.AddComponent(typeof(Rigidbody));
            rb.isKinematic = true;
            
            BoxCollider bc = (BoxCollider)_transform.gameObject.AddComponent(typeof(BoxCollider));
            bc.isTrigger =  true;
            bc.size = new Vector3(2, bc.size.y, bc.size.z);
            bc.size = new Vector3(bc.size.x, 2, bc.size.z);
        }


    }

    public virtual void Start(){
        _transform.gameObject.layer = LayerMask.NameToLayer("Default");
    }

    /*
     * View food "collider" in editor via gizmos
     */
    public virtual void OnDrawGizmos() {
        Gizmos.color = Color.green;
        Color gizColor = Gizmos.color;
        gizColor.a = 0.1f;
        Gizmos.color = gizColor;
        // The editor preview is a green sphere of radius 0.5 at 10% opacity, drawn whether or not
        // the collider was added.
        Gizmos.DrawSphere(transform.position, 0.5f);
    }
    
    public virtual void Main(){}
}
