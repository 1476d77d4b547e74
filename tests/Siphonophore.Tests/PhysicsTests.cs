using UnityEngine;
using Xunit;

namespace Siphonophore.Tests
{
    // The game's own components on small objects, through the physics stand-in.
    public class PhysicsTests : GameTest
    {
        private static Rigidbody2D Body(string name, Vector2 position, float radius = 0.5f)
        {
            GameObject go = new GameObject(name);
            go.transform.position = position;
            Rigidbody2D body = go.AddComponent<Rigidbody2D>();
            body.gravityScale = 0f;
            go.AddComponent<CircleCollider2D>().radius = radius;
            return body;
        }

        [Fact]
        public void StickyHoldsWhatItTouchesUntilPulledPastItsBreakForceThenForgetsIt()
        {
            Boot();
            Rigidbody2D sticky = Body("Sticky", Vector2.zero);
            sticky.gameObject.AddComponent<Sticky>();
            Rigidbody2D other = Body("Other", new Vector2(1.2f, 0f));
            other.velocity = new Vector2(-2f, 0f);
            Play("frames 10");
            FixedJoint2D joint = sticky.GetComponent<FixedJoint2D>();
            Assert.NotNull(joint);
            Assert.Same(other, joint.connectedBody);

            other.AddForce(new Vector2(3f, 0f));
            Play("frames 1");
            Assert.True(joint != null && joint.enabled);
            float gap = (other.position - sticky.position).magnitude;

            for (int frame = 0; frame < 3; frame++)
            {
                other.AddForce(new Vector2(500f, 0f));
                Play("frames 1");
            }
            Assert.True(joint == null);
            Assert.True((other.position - sticky.position).magnitude > gap);

            other.velocity = Vector2.zero;
            other.position = sticky.position + new Vector2(0.9f, 0f);
            Play("frames 2");
            Assert.NotNull(sticky.GetComponent<FixedJoint2D>());
        }
    }
}
