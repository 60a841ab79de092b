using UnityEngine;

public class CrackerUtility
{
    public int noOfCracker = 5;

    private float offsetY = -250f;

    private bool isInit;
    private float orthographicSize;
    private Transform cameraTransform;

    private float xDivision;
    private float yDivision;

    private float yShortCalc;
    private float xShortCalc;

    public void Setup(Camera orthoCamera)
    {
        orthographicSize = orthoCamera.orthographicSize;
        cameraTransform = orthoCamera.transform;

        // Worked example with orthographicSize 5: yDifference = 3.4 and xDifference ≈ 4.67 (a 4:3
        // width).
        var yDifference = orthographicSize * 2 * .34f;
        var xDifference = (orthographicSize / 3) * 4 * .7f;

        const int clampValueX = 5;
        const int clampValueY = 5;

        // The grid spans 6 cells per axis (0–5), so index 5 reaches the far edge. With size 5,
        // each x step ≈ 0.93 and each y step = 0.68.
        xDivision = xDifference / clampValueX;
        yDivision = yDifference / clampValueY;

        xShortCalc = xDifference / 2;
        // offsetY pushes the grid upward. With size 5, this gives 3.4 - 250 = -246.6, which is
        // subtracted below.
        yShortCalc = yDifference + offsetY;

        isInit = true;
    }

    //It is an expensive function.
    public Vector3[] CrackerPoints(Camera orthoCamera, int crackerNo)
    {
        if (!isInit)
        {
            // Setup runs only on the first call, so a later change to the camera's size is not
            // picked up.
            Setup(orthoCamera);
        }

        var indexInElementInVector2 = new Vector2[crackerNo];

        //This variable is used for returning the calclated points to the functions.
        var crackerPositions = new Vector3[crackerNo];

        int count = 0;

        while (count < crackerNo)
        {
            //Generate the indexes.
            var vector2 = new Vector2(Random.Range(0, 6), Random.Range(0, 6));

            //Check whether vector 2 index has no conflict.
            if (!indexInElementInVector2.Contains(vector2))
            {
                indexInElementInVector2[count] = vector2;

                //Calculate the position and put that in the crackerPosition array.

                crackerPositions[count] = new Vector3(vector2.x * xDivision - xShortCalc + cameraTransform.position.x,
                    vector2.y * yDivision - yShortCalc + cameraTransform.position.y, 0);

                //Found a no repeat vector 2 index so you incresed the count value
                count++;
            }
        }

        return crackerPositions;
    }
}
