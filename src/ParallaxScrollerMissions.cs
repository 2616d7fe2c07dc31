/*
 * Scrolls a row of tiles sideways at a fraction of the parent's movement and recycles tiles that
 * leave the screen. Start chains the tiles end to end and records those positions, which OnEnable
 * restores. Update shifts this object, then moves any tile whose anchor has left the screen on the
 * left to the rightmost anchor.
 */
using UnityEngine;

public class ParallaxScrollerMissions : MonoBehaviour {

    [SerializeField]
    private float speed;

    [SerializeField]
    private Transform[] tiles;
    private Transform[] anchors; // of the individual tiles

    private Vector3[] tileStartingPositions;

    private Vector3 parentAnchor; // starting position of the parent
    private int nextTileIndex = 1;

    /*++++++++++ METHODS ++++++++++*/
    void Start()
    {
        parentAnchor = transform.parent.position;
        anchors = new Transform[tiles.Length];
        tileStartingPositions = new Vector3[tiles.Length];

        float x_pos = 0;
        for (int i = 0; i < tiles.Length; i++)
        {
            // Each tile starts where the previous tile's Anchor child sits, so tiles chain end to
            // end; the first starts at x 0.
            tiles[i].position = tileStartingPositions[i] = new Vector3(x_pos, 0, 0);
            anchors[i] = tiles[i].Find("Anchor");

            x_pos = anchors[i].position.x;

        }
    }

    void OnEnable()
    {
        // OnEnable can run before Start, when no positions are recorded yet.
        if (tileStartingPositions == null)
            return;

        // on every enable: set tiles to their starting positions
        for (int i = 0; i < tiles.Length; i++)
        {
            tiles[i].position = tileStartingPositions[i];
        }
    }

    void Update()
    {
        // The offset grows with how far the parent has moved from its start. For example, speed
        // 0.5 and a parent that moved 10 right gives x -5.
        float x_pos = speed * (parentAnchor.x - transform.parent.position.x);
        transform.localPosition  = new Vector3(x_pos, transform.localPosition .y, transform.localPosition .z);

        // iterate through all anchors to test if visible
        for (int i = 0; i < anchors.Length; i++)
        {
            Vector2 screenPos = (Vector2)Camera.main.WorldToScreenPoint(anchors[i].position);

            // if anchor not visible
            if (screenPos.x < 0)
            {
                Transform rightAnchor = null;
                // Keeps the anchor with the largest x.
                for (int j = 0; j < anchors.Length; j++)
                {
                    if (rightAnchor != null)
                    {
                        if (!(rightAnchor.position.x < anchors[j].position.x))
                            continue;
                    }

                    rightAnchor = anchors[j];
                }

                // go to next tile
                tiles[i].position = rightAnchor.position;
            }
        }
    }

}
