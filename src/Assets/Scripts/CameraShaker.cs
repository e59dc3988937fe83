/*
 * Shakes the object around the position it had at Start. TriggerShake sets a signed amount. Update
 * offsets the position by that amount and, at each interval, flips its sign while shrinking it
 * toward zero, then puts the object back once it reaches zero.
 */
using UnityEngine;

public class CameraShaker : MonoBehaviour
{
    public Vector3 originalPos;
    public int shakeAmount;
    public float interval;
    public float timer;

    private void Start()
    {
        originalPos = gameObject.transform.position;
    }

    private void Update()
    {
        if (shakeAmount != 0)
        {
            // Random.Range with ints excludes the upper bound, so z jitters by -1, 0 or +1 times
            // this offset.
            float offset = shakeAmount / 100.0f;

            gameObject.transform.position = new Vector3(originalPos.x + offset, originalPos.y, originalPos.z + offset * Random.Range(-1, 2));

            if (timer <= 0.0f)
            {
                if (shakeAmount < 0)
                {
                    shakeAmount = (shakeAmount + 1) * -1;
                }
                else
                {
                    shakeAmount *= -1;
                }
                timer = interval;
                if (shakeAmount == 0)
                {
                    gameObject.transform.position = originalPos;
                }
            }
            else
            {
                timer -= Time.deltaTime;
            }
        }
    }

    public void TriggerShake(int size)
    {
        shakeAmount = size;
        // The interval is fixed from the starting size. For example, size 3 steps every 0.5/3 s
        // through 3, -3, 2, -2, 1, -1, 0, which is six steps and one second in all.
        interval = 0.5f / shakeAmount;
        timer = interval;
    }
}
