/*
 * Plays a one-time flip on a gift card image. InitializeRotator saves the shown sprite, hides the
 * active children and puts up the card back. A click removes the Button and starts Update turning
 * the card edge-on, where the face and children come back. It then turns flat again and the
 * component destroys itself.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GiftCardRotater : MonoBehaviour
{

    [SerializeField]
    private Sprite cardBackSprite;

    private Sprite originalSprite;

    private RectTransform rectTransform;

    private bool rotationStarted;
    private bool inverseRotation;

    private bool rotationFinished;
    public bool RotationFinished
    {
        get { return rotationFinished; }
    }
    public bool RotationStarted
    {
        get { return rotationStarted; }
    }

    public List<GameObject> childrenObj;


    void Start()
    {
        rectTransform = GetComponent<RectTransform>();
    }

    void Update()
    {
        if (rotationStarted)
        {
            if (inverseRotation)
            {
                // At 270 degrees per second each half of the flip takes about a third of a second
                // (90 / 270).
                rectTransform.Rotate(new Vector3(0, -270 * Time.deltaTime, 0));
                // rotation.y is the quaternion's y component, sin(angle/2), so it only goes
                // negative once the angle passes back below zero.
                if (rectTransform.rotation.y < 0.0f)
                {
                    rectTransform.rotation = Quaternion.identity;
                    rotationFinished = true;

                    Destroy(this);
                }
            }
            else
            {
                rectTransform.Rotate(new Vector3(0, 270 * Time.deltaTime, 0));
                if (rectTransform.rotation.eulerAngles.y >= 90.0f)
                {
                    Quaternion q = new Quaternion();
                    q.eulerAngles = new Vector3(0, 90, 0);
                    rectTransform.rotation = q;
                    inverseRotation = true;

                    foreach (var child in childrenObj)
                    {
                        child.SetActive(true);
                    }

                    GetComponent<Image>().sprite = originalSprite;
                }
            }
        }

    }

    /// <summary>
    /// Must run before the click, since it records the sprite that Update restores; only children
    /// active now are hidden and later reshown, and the root is skipped.
    /// </summary>
    public void InitializeRotator()
    {
        childrenObj = new List<GameObject>();
        originalSprite = GetComponent<Image>().sprite;

        RectTransform[] childrenRt = gameObject.transform.GetComponentsInChildren<RectTransform>();
        for (int i = 0; i < childrenRt.Length; i++)
        {
            if (childrenRt[i].gameObject.activeSelf && childrenRt[i].gameObject != gameObject)
            {
                childrenObj.Add(childrenRt[i].gameObject);
                childrenRt[i].gameObject.SetActive(false);
            }
        }

        GetComponent<Image>().sprite = cardBackSprite;
    }

    public void OnClickGiftCard()
    {
        // Removing the Button keeps further clicks from restarting the flip.
        Destroy(gameObject.GetComponent<Button>());
        rotationStarted = true;
    }

}
