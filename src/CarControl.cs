/*
 * Drives a two-wheeled body through the motors of two hinge joints. The Rigidbody is used only for
 * braking. The wheel and body setters must be called before SetSpeed has any effect.
 */
using UnityEngine;

public class CarControl
{
    private HingeJoint leftWheelJoint;
    private HingeJoint rightWheelJoint;
    private Rigidbody rgBody;

    public void SetRigidBody(Rigidbody rb)
    {
        rgBody = rb;
    }

    public void SetLeftWheel(GameObject go)
    {
        leftWheelJoint = go.GetComponent<HingeJoint>();
    }

    public void SetRightWheel(GameObject go)
    {
        rightWheelJoint = go.GetComponent<HingeJoint>();
    }

    public void SetSpeed(float lSpeed, float rSpeed, bool bBrake = false)
    {
        float left = lSpeed;
        float right = rSpeed;
        // Clamps each speed to the range -100 to 100. For example, 150 becomes 100, giving a
        // target velocity of 100 × 8 = 800.
        left = (left < -100) ? -100 : (left > 100) ? 100 : left;
        right = (right < -100) ? -100 : (right > 100) ? 100 : right;
        // Returns without changing anything while the left joint is unset.
        if (leftWheelJoint == null) return;
        float c_MotorForce = 600000;
        float c_MotorSpeed = 8.0f;
        float leftConstant = 0.0f;
        float rightConstant = 0.0f;
        // JointMotor is a struct, so the edited copy must be assigned back to the joint.
        JointMotor motor = leftWheelJoint.motor;
        motor.targetVelocity = left * c_MotorSpeed + leftConstant;
        motor.force = c_MotorForce;
        if (left == 0)
        {
            motor.targetVelocity = 0;
        }
        motor.freeSpin = false;
        leftWheelJoint.motor = motor;

        motor = rightWheelJoint.motor;
        motor.targetVelocity = right * c_MotorSpeed + rightConstant;
        if (right == 0)
        {
            motor.targetVelocity = 0;
        }
        motor.freeSpin = false;
        motor.force = c_MotorForce;
        rightWheelJoint.motor = motor;

        // Tests the unclamped inputs. Only when both are exactly zero and braking is requested
        // does it stop linear and angular motion at once.
        if (lSpeed == 0 && rSpeed == 0 && bBrake)
        {
            rgBody.velocity = new Vector3(0, 0, 0);
            rgBody.angularVelocity = new Vector3(0, 0, 0);
        }
    }
}
