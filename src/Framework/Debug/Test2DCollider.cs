/*
 * Gives its object a kinematic 2D rigidbody and a circle collider in Awake, requests three moves,
 * and logs each 2D trigger and collision enter or exit with the other object's name through
 * LogMgr.
 */
using UnityEngine;

public class Test2DCollider : MonoBehaviour {

	// Use this for initialization
	void Awake ()
    {
        m_RigidBody = gameObject.AddComponent<Rigidbody2D>();
        // A kinematic body is moved only by code such as MovePosition, not by forces or gravity.
        m_RigidBody.bodyType = RigidbodyType2D.Kinematic;
        m_RigidBody.simulated = true;
        m_Collider = gameObject.AddComponent<CircleCollider2D>();
        m_Collider.radius = 1.8F;
        // The circle's centre sits 1.667 local units above the object's pivot.
        m_Collider.offset = new Vector2(0, 1.667F);
        m_RigidBody.MovePosition(new Vector2(1, 1));
        m_RigidBody.MovePosition(new Vector2(-1, 1));
        m_RigidBody.MovePosition(new Vector2(1, -1));

        Singleton<LogMgr>.Instance.Log("Awake");
	}
	
    void Start()
    {
        
    }

	// Update is called once per frame
    void Update ()
    {
	
	}

    private void OnTriggerEnter2D(Collider2D collider)
    {
        Singleton<LogMgr>.Instance.Log("OnTriggerEnter", collider.name);
    }

    private void OnTriggerExit2D(Collider2D collider)
    {
        Singleton<LogMgr>.Instance.Log("OnTriggerExit", collider.name);
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        Singleton<LogMgr>.Instance.Log("OnCollisionEnter", collision.gameObject.name);
    }

    private void OnCollisionExit2D(Collision2D collision)
    {
        Singleton<LogMgr>.Instance.Log("OnCollisionExit", collision.gameObject.name);
    }

    private Rigidbody2D m_RigidBody;
    private CircleCollider2D m_Collider;
}
