/*
 * Draws a horizontal mission route. It makes one node per step plus one extra for the chest at the
 * end, marks reached nodes as complete, and keeps a marker and the scroll view on the current
 * node. Positions that depend on layout (the chest, the marker and the line width) are applied one
 * frame later in SetChest, and again whenever the rect changes size. SetProgressFill fills the
 * line within the current segment.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using CalveLor;

public class MissionProgressBar : MonoBehaviour
{
    [SerializeField] private GameObject currentNode;
    [SerializeField] private GameObject chestNode;
    [SerializeField] private Image LineOff;
    [SerializeField] private Image LineOn;

    [SerializeField] private MissionProgressBarNode nodeTemplate;
    [SerializeField] private ScrollRect scrollRect;

    private List<MissionProgressBarNode> nodes = new List<MissionProgressBarNode>();
    private int currentNodeIndex;

    public void Initialize(int TotalNodes, int targetNode = 0)
    {
        // The template is switched on only while it is being cloned, so the clones start active,
        // and it is hidden again afterwards.
        nodeTemplate.gameObject.SetActive(true);

        foreach(MissionProgressBarNode node in nodes) { Destroy(node.gameObject); }
        nodes.Clear();

        // The loop uses <= and so builds TotalNodes + 1 nodes. The last one holds the chest.
        for(int i=0; i<=TotalNodes; ++i)
        {
            MissionProgressBarNode newNode = Instantiate(nodeTemplate);
            newNode.transform.SetParent(nodeTemplate.transform.parent);
            newNode.transform.Identity();

            nodes.Add(newNode);
        }
        nodeTemplate.gameObject.SetActive(false);

        SetCurrentNode(targetNode);

        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(SetChest());
        }
    }

    public IEnumerator SetChest()
    {
        // Waits one frame so the layout group has positioned the new nodes before their world
        // positions are read.
        yield return null;

        chestNode.transform.position = nodes[nodes.Count - 1].Dot.transform.position;
        currentNode.transform.position = nodes[currentNodeIndex].Dot.transform.position;

        chestNode.transform.SetAsLastSibling();
        currentNode.transform.SetAsLastSibling();

        LineOff.transform.position = nodes[0].transform.position;
        // The line spans from the first node to the last, so its width follows the spacing the
        // layout produced.
        float width = Vector3.Distance(nodes[0].transform.position, nodes[nodes.Count - 1].transform.position);

        LineOff.rectTransform.sizeDelta = new Vector2(width, 32f);
        LineOn.rectTransform.sizeDelta = new Vector2(width, 32f);

        MoveToNodeSlot(currentNode.transform, 0f);
    }

    /// <summary>
    /// Unity calls this when the RectTransform's size changes. The layout-based positions are then
    /// recomputed, but only while the object is active, because coroutines cannot start on an
    /// inactive object.
    /// </summary>
    void OnRectTransformDimensionsChange()
    {
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(SetChest());
        }
    }

    /// <summary>
    /// c must be a valid node index. Every node up to and including c is marked complete, and only
    /// the current node's dot is enlarged to 1.3.
    /// </summary>
    public void SetCurrentNode (int c)
    {
        currentNodeIndex = c;

        for(int i=0; i<=currentNodeIndex; ++i)
        {
            nodes[i].NodeComplete(true);
            nodes[i].Dot.transform.localScale = new Vector3(1f, 1f, 1f);
        }

        nodes[currentNodeIndex].Dot.transform.localScale = new Vector3(1.3f, 1.3f, 1f);

        currentNode.transform.position = nodes[currentNodeIndex].Dot.transform.position;
        if (gameObject.activeInHierarchy)
        {
            MoveToNodeSlot(currentNode.transform, 0.3f);
        }
    }

    public void SetProgressFill (float nodeProgress)
    {
        // Maps the current segment onto the 0–1 fill range. With 5 nodes and index 1, start is
        // 0.25 and end is 0.5. A nodeProgress of 0.4 fills 0.25 + 0.25 × 0.6 = 0.4, so a progress
        // of 0 fills to the segment's end and 1 fills to its start.
        float start = currentNodeIndex / ((float)nodes.Count - 1f);
        float end = (currentNodeIndex + 1) / ((float)nodes.Count - 1f);
        float difference = end - start;

        LineOn.fillAmount = start + (difference * (1 - nodeProgress));
    }

    void MoveToNodeSlot(Transform slot, float duration)
    {
        scrollRect.ScrollToTransform(slot, duration, iTween.EaseType.linear, 0.8f, 0.5f);
    }
}

/// <summary>
/// A single step on the route. It swaps between the hollow dot and the filled dot.
/// </summary>
public class MissionProgressBarNode : MonoBehaviour
{
    public Image Dot;
    public Image DotOn;

    public void NodeComplete (bool b)
    {
        Dot.gameObject.SetActive(!b);
        DotOn.gameObject.SetActive(b);
    }
}
