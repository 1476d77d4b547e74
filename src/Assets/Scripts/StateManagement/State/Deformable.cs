using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The soft body that holds a living siphonophore together: shape matching over the zooid rigidbodies
/// (Müller et al. 2005, "Meshless deformations based on shape matching").
/// Rest positions and angles are kept in the siphonophore's local frame.
/// </summary>
public class Deformable : MonoBehaviour
{
	[System.Serializable]
	public class Parameters
	{
		/// <summary>
		/// Stiffness: the share of the way to its goal that a body is pulled each step.
		/// </summary>
		public float alpha;
		/// <summary>
		/// Blend from the best rotation (0) toward the best linear or quadratic fit (1).
		/// </summary>
		public float beta;
		public float drag;
		public float quadraticDrag;
		public bool quadraticMatch;
		/// <summary>
		/// No deformation: bodies are put on the rotated rest shape each step.
		/// </summary>
		public bool rigid;
	}

	private class Body
	{
		public Rigidbody2D rig;
		public Vector2 rest;
		public float restAngle;
		public Vector2 savedPosition;
		public float savedRotation;
	}

	public Parameters parameters = new Parameters();

	private readonly List<Body> bodies = new List<Body>();

	public Vector2 CenterOfMass
	{
		get
		{
			if (bodies.Count == 0)
			{
				return transform.position;
			}
			Vector2 sum = Vector2.zero;
			float mass = 0;
			foreach (var body in bodies)
			{
				sum += body.rig.position * body.rig.mass;
				mass += body.rig.mass;
			}
			return mass > 0 ? sum / mass : bodies[0].rig.position;
		}
	}

	public float Mass
	{
		get
		{
			float mass = 0;
			foreach (var body in bodies)
			{
				mass += body.rig.mass;
			}
			return mass;
		}
	}

	public Vector2 Velocity
	{
		get
		{
			Vector2 sum = Vector2.zero;
			float mass = Mass;
			foreach (var body in bodies)
			{
				sum += body.rig.velocity * body.rig.mass;
			}
			return mass > 0 ? sum / mass : Vector2.zero;
		}
	}

	/// <summary>
	/// Degrees per second, counter-clockwise positive.
	/// </summary>
	public float AngularVelocity
	{
		get
		{
			if (bodies.Count == 1)
			{
				return bodies[0].rig.angularVelocity;
			}
			Vector2 center = CenterOfMass;
			float momentum = 0;
			float inertia = 0;
			foreach (var body in bodies)
			{
				Vector2 p = body.rig.position - center;
				momentum += body.rig.mass * (p.x * body.rig.velocity.y - p.y * body.rig.velocity.x);
				inertia += body.rig.mass * p.sqrMagnitude;
			}
			return inertia > 0 ? momentum / inertia * Mathf.Rad2Deg : 0;
		}
	}

	/// <summary>
	/// The colony's heading in degrees (a transform's z angle): the rotation that best maps the rest shape on the current one.
	/// </summary>
	public float Rotation
	{
		get
		{
			if (bodies.Count == 0)
			{
				return transform.eulerAngles.z;
			}
			if (bodies.Count == 1)
			{
				return bodies[0].rig.rotation;
			}
			return BestRotation(Positions(0), CenterOfMass, RestCenter()) * Mathf.Rad2Deg;
		}
	}

	public void AddBody(Rigidbody2D rig, Vector2 restLocal)
	{
		bodies.Add(new Body
		{
			rig = rig,
			rest = restLocal,
			restAngle = Mathf.DeltaAngle(transform.eulerAngles.z, rig.rotation)
		});
	}

	public void RemoveBody(Rigidbody2D rig)
	{
		bodies.RemoveAll(body => body.rig == rig || !body.rig);
	}

	/// <summary>
	/// Moves the whole colony so that its frame's origin lands on the position, at once and at rest.
	/// </summary>
	public void TeleportTo(Vector2 position)
	{
		Vector2 delta = position - (Vector2)transform.position;
		foreach (var body in bodies)
		{
			SetPose(body, body.rig.position + delta, body.rig.rotation);
			body.rig.velocity = Vector2.zero;
			body.rig.angularVelocity = 0;
		}
		transform.position += (Vector3)delta;
	}

	/// <summary>
	/// Takes the current poses as the new rest shape.
	/// </summary>
	public void Reset()
	{
		foreach (var body in bodies)
		{
			body.rest = transform.InverseTransformPoint(body.rig.position);
			body.restAngle = Mathf.DeltaAngle(transform.eulerAngles.z, body.rig.rotation);
		}
	}

	/// <summary>
	/// Puts every body at its rest pose in the siphonophore's frame, until RestoreDeform.
	/// </summary>
	public void Undeform()
	{
		float frameAngle = transform.eulerAngles.z;
		foreach (var body in bodies)
		{
			body.savedPosition = body.rig.position;
			body.savedRotation = body.rig.rotation;
			SetPose(body, transform.TransformPoint(body.rest), frameAngle + body.restAngle);
		}
	}

	public void RestoreDeform()
	{
		foreach (var body in bodies)
		{
			SetPose(body, body.savedPosition, body.savedRotation);
		}
	}

	private static void SetPose(Body body, Vector2 position, float angle)
	{
		body.rig.transform.position = new Vector3(position.x, position.y, body.rig.transform.position.z);
		body.rig.transform.rotation = Quaternion.Euler(0, 0, angle);
		body.rig.position = position;
		body.rig.rotation = angle;
	}

	private void FixedUpdate()
	{
		bodies.RemoveAll(body => !body.rig);
		if (bodies.Count == 0)
		{
			return;
		}
		ApplyDrag();
		if (bodies.Count == 1)
		{
			return;
		}

		// The goals are matched to where the bodies are about to be, so that the pull toward them is damped.
		float dt = Time.fixedDeltaTime;
		Vector2[] predicted = Positions(dt);
		Vector2 center = Vector2.zero;
		float mass = Mass;
		for (int i = 0; i < bodies.Count; i++)
		{
			center += predicted[i] * bodies[i].rig.mass / mass;
		}
		Vector2 restCenter = RestCenter();
		float angle = BestRotation(predicted, center, restCenter);
		float[,] transformation = GoalTransformation(predicted, center, restCenter, angle);
		float angleDegrees = angle * Mathf.Rad2Deg;
		Vector2 velocity = Velocity;
		float angularVelocity = AngularVelocity;

		for (int b = 0; b < bodies.Count; b++)
		{
			var body = bodies[b];
			float[] q = Features(body.rest - restCenter);
			Vector2 goal = center;
			for (int i = 0; i < q.Length; i++)
			{
				goal.x += transformation[0, i] * q[i];
				goal.y += transformation[1, i] * q[i];
			}
			float goalAngle = angleDegrees + body.restAngle;
			if (parameters.rigid)
			{
				// No deformation: every body snaps to its goal and moves with the whole.
				Vector2 arm = goal - center;
				Vector2 bodyVelocity = velocity + new Vector2(-arm.y, arm.x) * angularVelocity * Mathf.Deg2Rad;
				SetPose(body, goal - bodyVelocity * dt, goalAngle - angularVelocity * dt);
				body.rig.velocity = bodyVelocity;
				body.rig.angularVelocity = angularVelocity;
				continue;
			}
			float predictedAngle = body.rig.rotation + body.rig.angularVelocity * dt;
			body.rig.velocity += parameters.alpha * (goal - predicted[b]) / dt;
			body.rig.angularVelocity += parameters.alpha * Mathf.DeltaAngle(predictedAngle, goalAngle) / dt;
		}
	}

	/// <summary>
	/// Where the bodies will be after the given time at their current velocities.
	/// </summary>
	private Vector2[] Positions(float time)
	{
		var positions = new Vector2[bodies.Count];
		for (int i = 0; i < bodies.Count; i++)
		{
			positions[i] = bodies[i].rig.position + bodies[i].rig.velocity * time;
		}
		return positions;
	}

	/// <summary>
	/// Water drag on each body's motion and turning (zooids have no angular drag of their own).
	/// </summary>
	private void ApplyDrag()
	{
		var gameParameters = GameParameters.Instance;
		foreach (var body in bodies)
		{
			Vector2 velocity = body.rig.velocity;
			float speed = velocity.magnitude;
			float spin = body.rig.angularVelocity;
			Vector2 force = -(parameters.drag + parameters.quadraticDrag * speed) * velocity;
			float torque = -(parameters.drag + parameters.quadraticDrag * Mathf.Abs(spin)) * spin;
			if (speed < gameParameters.deformableDragVelocityThreshold)
			{
				force *= gameParameters.deformableDragUnderVelocityThresholdMultiplier;
				torque *= gameParameters.deformableDragUnderVelocityThresholdMultiplier;
			}
			// Drag brings a body to rest at most: it never turns its motion round within a step.
			float dt = Time.fixedDeltaTime;
			force = Vector2.ClampMagnitude(force, speed * body.rig.mass / dt);
			torque = Mathf.Clamp(torque, -Mathf.Abs(spin) * body.rig.inertia / dt, Mathf.Abs(spin) * body.rig.inertia / dt);
			body.rig.AddForce(force);
			body.rig.AddTorque(torque);
		}
	}

	private Vector2 RestCenter()
	{
		Vector2 sum = Vector2.zero;
		float mass = 0;
		foreach (var body in bodies)
		{
			sum += body.rest * body.rig.mass;
			mass += body.rig.mass;
		}
		return mass > 0 ? sum / mass : bodies[0].rest;
	}

	/// <summary>
	/// The angle (radians) of the rotation R that best maps the rest shape q on the current shape p: atan2(Σm q×p, Σm q·p).
	/// </summary>
	private float BestRotation(Vector2[] positions, Vector2 center, Vector2 restCenter)
	{
		float cross = 0;
		float dot = 0;
		for (int i = 0; i < bodies.Count; i++)
		{
			var body = bodies[i];
			Vector2 p = positions[i] - center;
			Vector2 q = body.rest - restCenter;
			cross += body.rig.mass * (q.x * p.y - q.y * p.x);
			dot += body.rig.mass * Vector2.Dot(q, p);
		}
		return Mathf.Atan2(cross, dot);
	}

	/// <summary>
	/// The rest-shape features a goal is made from: q, or [q, q², qx·qy] in quadratic mode.
	/// </summary>
	private float[] Features(Vector2 q)
	{
		if (parameters.quadraticMatch)
		{
			return new float[] { q.x, q.y, q.x * q.x, q.y * q.y, q.x * q.y };
		}
		return new float[] { q.x, q.y };
	}

	/// <summary>
	/// The 2×n matrix that maps features to goal offsets: β·A + (1 − β)·R, where A is the best linear
	/// (area preserving) or quadratic fit, and R the best rotation.
	/// </summary>
	private float[,] GoalTransformation(Vector2[] positions, Vector2 center, Vector2 restCenter, float angle)
	{
		int n = parameters.quadraticMatch ? 5 : 2;
		var result = new float[2, n];
		float cos = Mathf.Cos(angle);
		float sin = Mathf.Sin(angle);
		result[0, 0] = cos;
		result[0, 1] = -sin;
		result[1, 0] = sin;
		result[1, 1] = cos;

		float beta = parameters.rigid ? 0 : parameters.beta;
		if (beta == 0)
		{
			return result;
		}

		var apq = new float[2, n];
		var aqq = new float[n, n];
		for (int b = 0; b < bodies.Count; b++)
		{
			var body = bodies[b];
			float m = body.rig.mass;
			Vector2 p = positions[b] - center;
			float[] q = Features(body.rest - restCenter);
			for (int i = 0; i < n; i++)
			{
				apq[0, i] += m * p.x * q[i];
				apq[1, i] += m * p.y * q[i];
				for (int j = 0; j < n; j++)
				{
					aqq[i, j] += m * q[i] * q[j];
				}
			}
		}
		var inverse = Invert(aqq);
		if (inverse == null)
		{
			return result;
		}
		var fit = new float[2, n];
		for (int r = 0; r < 2; r++)
		{
			for (int c = 0; c < n; c++)
			{
				for (int k = 0; k < n; k++)
				{
					fit[r, c] += apq[r, k] * inverse[k, c];
				}
			}
		}
		if (!parameters.quadraticMatch)
		{
			float determinant = fit[0, 0] * fit[1, 1] - fit[0, 1] * fit[1, 0];
			if (Mathf.Abs(determinant) < 1e-6f)
			{
				return result;
			}
			float scale = 1.0f / Mathf.Sqrt(Mathf.Abs(determinant));
			for (int r = 0; r < 2; r++)
			{
				for (int c = 0; c < n; c++)
				{
					fit[r, c] *= scale;
				}
			}
		}
		for (int r = 0; r < 2; r++)
		{
			for (int c = 0; c < n; c++)
			{
				result[r, c] = beta * fit[r, c] + (1 - beta) * result[r, c];
			}
		}
		return result;
	}

	/// <summary>
	/// Gauss-Jordan inverse with partial pivoting; null when the matrix is singular (too few or aligned bodies).
	/// </summary>
	private static float[,] Invert(float[,] matrix)
	{
		int n = matrix.GetLength(0);
		var a = (float[,])matrix.Clone();
		var inverse = new float[n, n];
		for (int i = 0; i < n; i++)
		{
			inverse[i, i] = 1;
		}
		for (int col = 0; col < n; col++)
		{
			int pivot = col;
			for (int row = col + 1; row < n; row++)
			{
				if (Mathf.Abs(a[row, col]) > Mathf.Abs(a[pivot, col]))
				{
					pivot = row;
				}
			}
			if (Mathf.Abs(a[pivot, col]) < 1e-8f)
			{
				return null;
			}
			for (int k = 0; k < n; k++)
			{
				float t = a[col, k]; a[col, k] = a[pivot, k]; a[pivot, k] = t;
				t = inverse[col, k]; inverse[col, k] = inverse[pivot, k]; inverse[pivot, k] = t;
			}
			float diagonal = a[col, col];
			for (int k = 0; k < n; k++)
			{
				a[col, k] /= diagonal;
				inverse[col, k] /= diagonal;
			}
			for (int row = 0; row < n; row++)
			{
				if (row == col || a[row, col] == 0)
				{
					continue;
				}
				float factor = a[row, col];
				for (int k = 0; k < n; k++)
				{
					a[row, k] -= factor * a[col, k];
					inverse[row, k] -= factor * inverse[col, k];
				}
			}
		}
		return inverse;
	}
}
