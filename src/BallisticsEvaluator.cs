/*
 * Computes a parabolic arc between two points under constant gravity and samples positions on it
 * by elapsed time. One of the two Initialize methods must run first. InitializeFixedSpeed solves
 * for the launch angle at a given speed, and InitializeFixedAngle solves for the speed at a given
 * angle. Both split the result into horizontal and vertical speed components, which Evaluate uses
 * to rebuild the position along the horizontal line from start toward end.
 */
using UnityEngine;

public struct BallisticsEvaluator
{
    private const float LARGE_VALUE = 50f;

    private Vector3 start;
    private Vector3 end;
    
    private float initialSpeed;
    private float initialSpeedXZ;
    private float initialSpeedY;

    private float initialAngle;
    private float gravity;

    public void InitializeFixedSpeed(Vector3 pStart, Vector3 pEnd, float pSpeed, float pGravity, bool indirect = true)
    {
        gravity = Mathf.Abs(pGravity);

        start = pStart;
        end = pEnd;

        initialSpeed = pSpeed;

        Vector3 displacement = pEnd - pStart;
        float deltaY = displacement.y;

        displacement.y = 0;
        float deltaXZ = displacement.magnitude;

        // The height is negated here and again inside CalculateRequiredLaunchIncline, so the
        // formula works with the real rise deltaY. Gravity is passed as given, not as its absolute
        // value.
        initialAngle = BallisticsEvaluator.CalculateRequiredLaunchIncline(pSpeed, pGravity, deltaXZ, -deltaY, indirect);
        initialSpeedXZ = Mathf.Cos(Mathf.Deg2Rad * initialAngle) * initialSpeed;
        initialSpeedY = Mathf.Sin(Mathf.Deg2Rad * initialAngle) * initialSpeed;
    }

    public void InitializeFixedAngle(Vector3 pStart, Vector3 pEnd, float pAngle, float pGravity)
    {
        gravity = Mathf.Abs(pGravity);

        start = pStart;
        end = pEnd;

        Vector3 displacement = pEnd - pStart;
        float deltaY = displacement.y;

        displacement.y = 0;
        float deltaXZ = displacement.magnitude;

        initialSpeed = BallisticsEvaluator.CalculateRequiredLaunchSpeed(pAngle, pGravity, deltaXZ, deltaY);
        initialAngle = pAngle;

        initialSpeedXZ = Mathf.Cos(Mathf.Deg2Rad * initialAngle) * initialSpeed;
        initialSpeedY = Mathf.Sin(Mathf.Deg2Rad * initialAngle) * initialSpeed;
    }

    public Vector3 Evaluate(float elapsedTimeSinceLaunch)
    {
        // Example: start at the origin, end at (10, 0, 0), 45° and speed 10 give about 7.07 for
        // each component. At t = 1 the height is 7.07 - 4.905 ≈ 2.17 and the horizontal distance
        // is 7.07. Time is not clamped, so larger times keep going past end.
        float yPos = start.y + (initialSpeedY * elapsedTimeSinceLaunch) + (0.5f * -Mathf.Abs(gravity) * elapsedTimeSinceLaunch * elapsedTimeSinceLaunch);
        float xzMagnitude = initialSpeedXZ * elapsedTimeSinceLaunch;

        Vector3 xzDirection = end - start;
        xzDirection.y = 0;
        // When start and end share x and z, this normalizes to zero and the position moves only
        // vertically.
        xzDirection.Normalize();
        xzDirection *= xzMagnitude;
        xzDirection.y = yPos;

        Vector3 result = start;
        result.y = 0;
        result += xzDirection;
        return result;
    }

    public static float CalculateRequiredLaunchSpeed(float pIncline, float pGravity, float pMoveXZ, float pMoveY)
    {
        float gravity = -Mathf.Abs(pGravity);
        float inclineRad = pIncline * Mathf.Deg2Rad;
        float cosIncline = Mathf.Cos(inclineRad);
        float cosSquare = Mathf.Pow(cosIncline, 2);
        float tanIncline = Mathf.Tan(inclineRad);

        float tanXZ = tanIncline * pMoveXZ;
        float diff = pMoveY - tanXZ;
        float partDenominator = cosSquare * 2 * diff;

        // cos² is never negative, so the sign depends on diff. A target on or above the incline's
        // line cannot be reached and returns LARGE_VALUE. Example: 45°, gravity 9.81, 10 across
        // and 0 up give diff -10, denominator -10 and speed √98.1 ≈ 9.9.
        if (partDenominator > -0.0001)
        {
            return LARGE_VALUE;
        }

        float partNumerator = gravity * pMoveXZ * pMoveXZ / partDenominator;
        return Mathf.Sqrt(Mathf.Abs(partNumerator));
    }

    public static float CalculateRequiredLaunchIncline(float pSpeed, float pGravity, float pMoveXZ, float pMoveY, bool pIndirect = true)
    {
        float gravity = pGravity;

        float upsideDownMoveY = -pMoveY;

        float underRoot = Mathf.Pow(pSpeed, 4) - gravity * (gravity * pMoveXZ * pMoveXZ + 2 * upsideDownMoveY * pSpeed * pSpeed);
        // A negative discriminant means no angle reaches the target at this speed, so 45° is
        // returned after the warning.
        if (underRoot < 0)
        {
            Debug.LogWarning("Target is too far to hit at speed=" + pSpeed + " and gravity=" + pGravity + ".  Try increasing projectile speed.");
            return 45f;
        }

        float rootFactor = Mathf.Sqrt(underRoot);

        // Subtracting the root picks the smaller of the two angles. Example: speed 10, gravity
        // 9.81, 10 across and level give a root of about 19.4, so about 39.4° here and about 50.6°
        // otherwise.
        if (pIndirect)
        {
            rootFactor *= -1f;
        }

        float angle = Mathf.Atan2(pSpeed * pSpeed + rootFactor, gravity * pMoveXZ) * Mathf.Rad2Deg;

        return angle;
    }
}
