/*
 * Drives two hinge-joint legs from held keys each physics step. Q and W turn the back leg in
 * opposite directions, O and P do the same for the front leg, and each result sets that joint's
 * motor speed.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class QWOPController : MonoBehaviour
{
    [SerializeField]
    private HingeJoint2D backLeg;

    [SerializeField]
    private HingeJoint2D frontLeg;

    [SerializeField]
    private float muscleStrength;
    private float backDirection;
    private float frontDirection;


    private void FixedUpdate() {
		// Back of the body
        backDirection = 0f;
        if (Input.GetKey(KeyCode.Q)) {
            // Holding both keys of a pair cancels out to 0, which sets that motor's speed to zero.
            backDirection--;
        }
        if (Input.GetKey(KeyCode.W)) {
            backDirection++;
        }

        // Front of the body
        frontDirection = 0f;
        if (Input.GetKey(KeyCode.O)) {
            frontDirection--;
        }
        if (Input.GetKey(KeyCode.P)) {
            frontDirection++;
        }

        // JointMotor2D is a struct, so the motor is copied, changed and then assigned back to the
        // joint.
        var backMotor = backLeg.motor;
        backMotor.motorSpeed = backDirection * muscleStrength;
        backLeg.motor = backMotor;

        Debug.Log(frontDirection);

        var frontMotor = frontLeg.motor;
        frontMotor.motorSpeed = frontDirection * muscleStrength;
        frontLeg.motor = frontMotor;
    }
    void Update() {
        
    }
}
