/*
 * Checks the game's components on bodies built in code. Sticky joins to what touches it and lets
 * go past a break force. ZooidPhysicsTests covers zooids eating pooled food, damage from
 * projectiles, spikes and claws, and which colliders may touch. Body makes a gravity-free
 * rigidbody with a circle collider, and Wire.Set fills a component's fields by name where the test
 * has no other way to set them.
 */
using UnityEngine;
using Xunit;

namespace SiphoTests
{
    // The game's own components on small objects, through the physics stand-in.
    public class PhysicsTests : GameTest
    {
        /// <summary>
        /// Gravity is off, so a body moves only by the velocity and forces the test gives it.
        /// </summary>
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
            // The two circles, each of radius 0.5, start 1.2 apart, which leaves a 0.2 gap. The
            // other body closes it at 2 units per second.
            Rigidbody2D other = Body("Other", new Vector2(1.2f, 0f));
            other.velocity = new Vector2(-2f, 0f);
            Play("frames 10");
            // Sticky holds by a FixedJoint2D on its own object, connected to the body that touched
            // it.
            FixedJoint2D joint = sticky.GetComponent<FixedJoint2D>();
            Assert.NotNull(joint);
            Assert.Same(other, joint.connectedBody);

            // A small force of 3 leaves the joint in place. The gap is recorded afterwards to
            // compare once the joint breaks.
            other.AddForce(new Vector2(3f, 0f));
            Play("frames 1");
            Assert.True(joint != null && joint.enabled);
            float gap = (other.position - sticky.position).magnitude;

            for (int frame = 0; frame < 3; frame++)
            {
                // Three pulls of 500 break the joint. Once Unity has destroyed it, the overloaded
                // == null on the old reference is true.
                other.AddForce(new Vector2(500f, 0f));
                Play("frames 1");
            }
            Assert.True(joint == null);
            Assert.True((other.position - sticky.position).magnitude > gap);

            other.velocity = Vector2.zero;
            // At 0.9 apart, less than the radii sum of 1.0, the bodies touch again. A new joint
            // forming shows that the broken contact is not remembered.
            other.position = sticky.position + new Vector2(0.9f, 0f);
            Play("frames 2");
            Assert.NotNull(sticky.GetComponent<FixedJoint2D>());
        }
    }
}

namespace SiphoTests
{
    /// <summary>
    /// Zooid behaviour on colonies built with the Sea head, each one made after Boot.
    /// </summary>
    public class ZooidPhysicsTests : GameTest
    {
        private static Zooid SeaHead => ZooidAssets.heads[ZooidInfo.ZooidBreed.Sea];

        [Fact]
        public void ZooidEatsFoodItTouchesAndTheFoodGoesBackToItsPool()
        {
            Boot();
            Siphonophore colony = Colony("Eater", Vector2.zero, SeaHead);
            Play("frames 2");
            int before = colony.Nutrition;

            // A single food 0.7 units from the head at the origin should be eaten within three
            // frames.
            Consumable food = GameParameters.Instance.foodPrefabSingle.Create(new Vector3(0.7f, 0f, 0f), Quaternion.identity);
            Play("frames 3");

            Assert.Equal(before + food.NutritionValue, colony.Nutrition);
            Assert.False(food.gameObject.activeSelf);
            // Create hands back the very same deactivated instance, so eaten food returns to a
            // pool and is reused.
            Assert.Same(food, GameParameters.Instance.foodPrefabSingle.Create(new Vector3(9f, 9f, 0f), Quaternion.identity));

            // Food without a destroy effect is eaten all the same.
            Wire.Set(food, "destroyEffect", null);
            // The pooled food is moved back through its rigidbody position, and eating it adds one
            // more NutritionValue.
            food.GetComponent<Rigidbody2D>().position = new Vector2(0.7f, 0f);
            Play("frames 3");
            Assert.Equal(before + 2 * food.NutritionValue, colony.Nutrition);
            Assert.False(food.gameObject.activeSelf);
        }

        [Fact]
        public void ProjectileHitDamagesAnotherOwnersZooidAndNotItsOwn()
        {
            // The projectile prefab is built by hand before Boot. It has a trigger circle on the
            // projectile layer and a child sprite, and its speed, effects and dissolve curve are
            // set by name. It serves only as the template passed to Create.
            GameObject shot = new GameObject("Shot");
            shot.layer = GameLayers.ProjectileLayer;
            shot.AddComponent<Rigidbody2D>();
            CircleCollider2D trigger = shot.AddComponent<CircleCollider2D>();
            trigger.isTrigger = true;
            trigger.radius = 0.2f;
            new GameObject("Graphics").AddComponent<SpriteRenderer>().transform.SetParent(shot.transform);
            Projectile prefab = shot.AddComponent<Projectile>();
            Wire.Set(prefab, "speed", 12f);
            Wire.Set(prefab, "hitEffect", EffectAssets.rippleEffect);
            Wire.Set(prefab, "chipEffect", EffectAssets.zooidDamagedEffect);
            Wire.Set(prefab, "dissolvePerLifetime", AnimationCurve.Linear(0f, 0f, 1f, 1f));

            Boot();
            Siphonophore shooter = Colony("Shooter", Vector2.zero, SeaHead);
            Siphonophore target = Colony("Target", new Vector2(3f, 0f), SeaHead);
            Play("frames 2");
            // The shot starts at the shooter's head with the shooter given as owner. The target is
            // expected to lose exactly 2, the last value passed.
            prefab.Create(shooter.Head.transform.position, 0f, Vector2.zero, shooter, 2);
            Play("frames 30");

            // The shot starts inside the shooter's own head, yet the owner must take no damage.
            Assert.Equal(shooter.Head.MaxHealth, shooter.Head.Health);
            Assert.Equal(target.Head.MaxHealth - 2, target.Head.Health);
        }

        [Fact]
        public void EnvironmentSpikeDamagesWhatHitsIt()
        {
            GameObject spikeObject = new GameObject("Spike");
            spikeObject.transform.position = new Vector3(2f, 0f, 0f);
            spikeObject.AddComponent<CircleCollider2D>().radius = 0.5f;
            EnvironmentSpike spike = spikeObject.AddComponent<EnvironmentSpike>();
            spike.spikeDamage = 1f;
            Wire.Set(spike, "cutEffectPrefab", EffectAssets.rippleEffect);
            Wire.Set(spike, "chipEffectPrefab", EffectAssets.zooidDamagedEffect);

            Boot();
            // The spike is set up before Boot, and Instantiate makes a copy of it after Boot.
            Object.Instantiate(spikeObject);
            Siphonophore colony = Colony("Swimmer", Vector2.zero, SeaHead);
            Play("frames 2");
            // The head is sent at 12 units per second toward the spike 2 units away. The assert
            // expects a loss of 4 health from a spikeDamage of 1.
            colony.Head.rig.velocity = new Vector2(12f, 0f);
            Play("frames 20");

            Assert.Equal(colony.Head.MaxHealth - 4, colony.Head.Health);
        }

        [Fact]
        public void ClawDamagesOnlyOtherOwnersOnItsLayerMask()
        {
            Boot();
            Siphonophore clawed = Colony("Clawed", Vector2.zero, SeaHead);
            Siphonophore prey = Colony("Prey", new Vector2(5f, 0f), SeaHead);
            Siphonophore hidden = Colony("Hidden", new Vector2(-5f, 0f), SeaHead);
            Play("frames 2");
            Zooid claw = clawed.Head;
            // A melee damage of 3 on the claw zooid is what the prey is expected to lose.
            claw.stats.meleeDamage.valueBase = 3f;
            claw.gameObject.AddComponent<AudioSource>();
            // Unity runs a component's startup only once its object is active. Deactivating the
            // object lets ClawWeapon be added and attackPoint filled before that startup runs.
            claw.gameObject.SetActive(false);
            ClawWeapon weapon = claw.gameObject.AddComponent<ClawWeapon>();
            Wire.Set(weapon, "attackPoint", claw.transform);
            claw.gameObject.SetActive(true);
            // Prey and hidden sit 1.1 units on either side of the claw and differ only in layer.
            // Hidden keeping full health shows that the layer mask filters the hit.
            prey.Head.transform.position = new Vector3(1.1f, 0f, 0f);
            hidden.Head.transform.position = new Vector3(-1.1f, 0f, 0f);
            hidden.Head.gameObject.layer = GameLayers.DecorationLayer;

            // DealDamage is called at once, with no frames played, and the claw itself must stay
            // unhurt.
            weapon.DealDamage();

            Assert.Equal(prey.Head.MaxHealth - 3, prey.Head.Health);
            Assert.Equal(hidden.Head.MaxHealth, hidden.Head.Health);
            Assert.Equal(claw.MaxHealth, claw.Health);
        }

        [Fact]
        public void ZooidsOfOneColonyDoNotTouchButOtherColoniesDo()
        {
            Boot();
            Siphonophore colony = Colony("Colony", Vector2.zero, SeaHead);
            Play("frames 2");
            // The stem sits 0.8 from the head and the other colony's head 0.9 on the other side.
            // With near-equal distances, only colony membership separates the two contacts.
            Zooid stem = colony.AddZooid(ZooidAssets.structureZooids[ZooidInfo.ZooidBreed.Sea], new System.Collections.Generic.List<Zooid> { colony.Head }, new Vector2(0.8f, 0f), 0f);
            Siphonophore other = Colony("Other", new Vector2(-0.9f, 0f), SeaHead);
            Play("frames 1");

            Assert.False(colony.Head.CircleCollider.IsTouching(stem.CircleCollider));
            Assert.True(colony.Head.CircleCollider.IsTouching(other.Head.CircleCollider));
        }
    }
}
