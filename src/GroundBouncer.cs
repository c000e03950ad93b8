using UnityEngine;

public class GroundBouncer: MonoBehaviour
{
    /// <summary>
    /// Shared by every bouncer. Height is in world units and time is the frame delta.
    /// </summary>
    public static float gravity = -9.8f;
    public static float groundHeight = 7;

    public Vector3 velocity;
    public float bounceCoefficient;
    private float groundY;
    private bool bouncing;

    private void Awake()
    {
        bouncing = true;
        velocity = new Vector3(0, 1, 0);
    }

    private void FixedUpdate()
    {
        if (bouncing)
        {
            //Apply gravity while we are above the ground
            if(transform.position.y > groundHeight)
            {
                // Gravity is applied only above the ground, so the upward speed after a bounce is
                // not reduced on the same step.
                velocity.y += (gravity * Time.deltaTime);
            }

            //Change our current position
            transform.position += (velocity * Time.deltaTime);

            //We reached a height smaller or equal to the ground, start
            //start bouncing
            if (transform.position.y <= groundHeight)
            {
                // Snaps to the ground and reflects the vertical speed. The whole vector is damped,
                // so horizontal drift also shrinks with each bounce.
                transform.position = new Vector3(transform.position.x, groundHeight, transform.position.z);

                velocity.y = -velocity.y;
                velocity *= bounceCoefficient;

                //If we have stopped bouncing, stop simulation.
                if (velocity.y < 0.2)
                {
                    bouncing = false;
                }
            }
        }
    }
}
