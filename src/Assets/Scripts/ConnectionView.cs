/*
 * Draws a road between two cities as one sprite per connection segment. The sprites are rebuilt
 * when their count differs from the segment count. Each frame, their sprite and width are set from
 * the segment capacity. Parts of the road that carry an active movement are coloured in the
 * sending city owner's colour.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TrueSync;

public class ConnectionView : MonoBehaviour
{
    private Connection con;

    [SerializeField]
    private List<SpriteRenderer> segmentSprites;
    [SerializeField]
    private SpriteRenderer segmentPrefab;
    [SerializeField]
    private Sprite[] roadSprites;
    [SerializeField]
    private Sprite[] roadActiveSprites;
    [SerializeField]
    private Sprite[] roadActiveEnemySprites;

    private int lastCapacity = 0;

    private List<float> segmentDirection;

    public void SetConnection(Connection con)
    {
        this.con = con;
    }

    public void Update()
    {
        if (!con.IsInitialized()) // awake does not work with network objects so try this way
        {
            con.InitConnection();
        }

        if (segmentSprites == null || segmentSprites.Count != con.Segments.Length)
        {
            GameMap map = GameStateManager.instance.gameState.GetMap();
            City cityA = map.GetCityByID(con.CityA);
            City cityB = map.GetCityByID(con.CityB);

            Vector3 cityALocation = cityA.Location.ToVector();
            Vector3 dir = (cityB.Location.ToVector() - cityALocation).normalized;

            Quaternion rotation = Quaternion.LookRotation(dir);
            // The view sits at city A facing city B, so the segments lie along the line between
            // them.
            transform.position = cityALocation;
            transform.rotation = rotation;

            int num = con.Segments.Length;

            Vector3 euler = rotation.eulerAngles;
            // An x rotation of 90 degrees lays each sprite flat while keeping the road's heading.
            euler.x = 90.0f;

            segmentSprites = new List<SpriteRenderer>();
            // Stretching each sprite to the length divided by the count makes the segments tile
            // the whole road.
            float scaleLength = con.Length.AsFloat() / num;

            for (int i = 0; i < num; ++i)
            {
                GameObject gObj = Instantiate(segmentPrefab.gameObject);
                gObj.GetComponent<SegmentView>().connectionID = con.ConnectionID;
                SpriteRenderer sr = gObj.GetComponent<SpriteRenderer>();

                gObj.transform.position = con.Segments[i].Position;
                gObj.transform.rotation = Quaternion.Euler(euler);

                sr.sprite = roadSprites[0];

                Vector3 s = sr.gameObject.transform.localScale;
                s.y = scaleLength;
                sr.gameObject.transform.localScale = s;

                gObj.transform.SetParent(gameObject.transform, true);

                segmentSprites.Add(sr);
            }
        }

        if (con.Segments != null && con.Segments.Length > 0)
        {
            // Capacity picks the sprite; beyond the last sprite the index is clamped and the extra
            // widens the road. For example, with 3 sprites a capacity of 5 gives index 2 and width
            // 3, easing the x scale toward 0.6.
            int spriteIndex = con.Segments[0].MaxMoveStackSize - 1;
            int width = 1;

            if (spriteIndex >= roadSprites.Length)
            {
                width += spriteIndex - roadSprites.Length + 1;
                spriteIndex = roadSprites.Length - 1;
            }

            int num = con.Segments.Length;
            for (int i = 0; i < num; ++i)
            {
                SpriteRenderer sr = segmentSprites[i];
                sr.sprite = roadSprites[spriteIndex];

                sr.color = Color.white;

                Vector3 scale = sr.gameObject.transform.localScale;
                scale.x = Mathf.Lerp(scale.x, 0.15f + width * 0.15f, 0.1f * Utils.TimeScale);

                sr.gameObject.transform.localScale = scale;
            }


            // s walks from city A and e from city B until they meet. With both directions active,
            // each side colours its own half; with one active, that side colours the whole road.
            if (con.CityAToBActive || con.CityBToAActive)
            {
                int cutIndex = InputController.instance.GetConnectionCutIndex(con);

                int s = 0;
                int e = con.Segments.Length - 1;

                while (s <= e)
                {
                    if (con.CityAToBActive)
                    {
                        SpriteRenderer sr = segmentSprites[s];
                        sr.flipY = false;
                        // From A, segments before the cut take A's owner colour and the rest turn
                        // grey; from B, segments at or after the cut take B's colour. A negative
                        // cut index colours all of them.
                        if (cutIndex < 0 || s < cutIndex)
                        {
                            sr.sprite = roadActiveSprites[spriteIndex];
                            sr.color = con.GetCityA().Owner.Color;
                        }
                        else
                        {
                            sr.color = Color.grey;
                        }

                        ++s;
                    }

                    // The bounds are checked only at the loop head, so with an odd count and both
                    // directions the middle segment is handled twice and B's colour wins. For
                    // example, 5 segments give A 0 to 2 and B 2 to 4.
                    if (con.CityBToAActive)
                    {
                        SpriteRenderer sr = segmentSprites[e];
                        sr.flipY = true;
                        if (cutIndex < 0 || e >= cutIndex)
                        {
                            sr.sprite = roadActiveSprites[spriteIndex];
                            sr.color = con.GetCityB().Owner.Color;
                        }
                        else
                        {
                            sr.color = Color.grey;
                        }

                        --e;
                    }
                }
            }
        }
    }
}
