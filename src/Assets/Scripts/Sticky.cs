/*
 * On the first collision with any rigidbody, welds this object to it with a springy FixedJoint2D
 * that breaks above a force of 25 or a torque of 5. The dictionary holds one joint per body, so
 * bodies already joined are skipped. A joint is forgotten when Unity reports it broken, so that
 * body can stick again on its next collision.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Allows sticking to things.
/// </summary>
public class Sticky : MonoBehaviour
{
    Dictionary<Rigidbody2D, Joint2D> connections = new Dictionary<Rigidbody2D, Joint2D>();

    public void OnCollisionEnter2D(Collision2D coll)
    {
        Rigidbody2D otherRig = coll.rigidbody;
        if (!otherRig)
            return;

        if (connections.ContainsKey(otherRig))
            return;

        FixedJoint2D joint = gameObject.AddComponent<FixedJoint2D>();
        joint.connectedBody = otherRig;
        joint.dampingRatio = .5f;
        joint.frequency = 10;
        joint.breakForce = 25;
        joint.breakTorque = 5;
        joint.enableCollision = true;

        connections.Add(otherRig, joint);
    }

    private void OnJointBreak2D(Joint2D brokenJoint)
    {
        connections.Remove(brokenJoint.connectedBody);
    }
}
