/*
 * Spins a rigidbody wheel with the arrow keys and feeds its spin speed to a material property for
 * a motion effect.
 */
using UnityEngine;

public class ExampleWheelController : MonoBehaviour
{
    public float acceleration;
    public Renderer motionVectorRenderer;

    static class Uniforms
    {
        /// <summary>
        /// The shader property ID is looked up once and reused every frame.
        /// </summary>
        internal static readonly int _MotionAmount = Shader.PropertyToID("_MotionAmount");
    }

    private Rigidbody m_Rigidbody;

    void Start()
    {
        m_Rigidbody = GetComponent<Rigidbody>();
        // Raises the angular speed cap so the wheel can spin fast.
        m_Rigidbody.maxAngularVelocity = 100;
    }

    void Update()
    {
        if (Input.GetKey(KeyCode.UpArrow))
        {
            // Up applies negative torque about the local x axis and Down positive; with neither
            // key the wheel keeps its momentum.
            m_Rigidbody.AddRelativeTorque(new Vector3(-1.0f * acceleration, 0, 0), ForceMode.Acceleration);
        }
        else if (Input.GetKey(KeyCode.DownArrow))
        {
            m_Rigidbody.AddRelativeTorque(new Vector3(1.0f * acceleration, 0, 0), ForceMode.Acceleration);
        }

        // Spin is scaled by -1/100 and clamped to ±0.25; e.g. an angular velocity x of -40 gives
        // 0.4, clamped to 0.25.
        var objectAngularVelocity = -m_Rigidbody.angularVelocity.x / 100.0f;
        if (motionVectorRenderer)
        {
            motionVectorRenderer.material.SetFloat(Uniforms._MotionAmount, Mathf.Clamp(objectAngularVelocity, -0.25f, 0.25f));
        }
    }
}
