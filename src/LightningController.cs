/*
 * Draws 2D lightning bolts from one or more start points to a single target using tk2d sprites.
 * Awake builds a fixed pool of bolt, glow and spot sprites under m_boltRoot. ShowLightning sets
 * the target, places the spots, builds a jagged path for each start point and layer by repeated
 * midpoint displacement, and maps each path segment onto one pooled bolt sprite. Unless m_isLoop
 * is set, Update rebuilds the random paths every BOLT_DELAY seconds while shown. HideLightning
 * deactivates the root and resets the timer.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class LightningController : MonoBehaviour
{
    public GameObject m_boltPrefab;
    public GameObject m_glowPrefab;
    public GameObject m_spotPrefab;
    public Transform m_boltRoot;
    public bool m_isLoop;
    public List<float> m_thickScale;
    public List<Vector2> m_startPosList;

    public float BOLT_OFFSET = 50.0f;
    public float BOLT_DELAY = 0.4f;
    public int BOLT_MAX_GENERATION = 4; // 2**BOLT_MAX_GENERATION == bolt count
    public float BOLT_SCALE_UNIT = 8f;
    public float EXTRA_SCALE = 0.15f;
    public int m_loopCount = 1;

    /// <summary>
    /// Fraction of BOLT_DELAY elapsed since the last redraw; Update subtracts 1 on each redraw, so
    /// the remainder carries over.
    /// </summary>
    float m_time;

    List<tk2dSlicedSprite> m_glowSpriteList; // size == m_startPosList.Count
    List<tk2dSprite> m_startSpotList; // size == m_startPosList.Count
    List<List<tk2dBaseSprite>> m_boltLists; // size = m_startPosList.Count * m_loopCount
    tk2dSprite m_endSpot;
    Vector2 m_targetPoint;

    /// <summary>
    /// Set by ShowLightning and cleared by HideLightning; Update only redraws while it is true.
    /// </summary>
    bool m_show;

    /// <summary>
    /// Sizes every pool from the Inspector values as they are at Awake, so BOLT_MAX_GENERATION,
    /// m_loopCount and m_startPosList must not grow afterwards, because drawing indexes these lists
    /// by segment, layer and start position. Example: BOLT_MAX_GENERATION 4, m_loopCount 2 and two
    /// start points give 4 lists of 16 bolt sprites each.
    /// </summary>
    void Awake()
    {
        m_show = false;
        m_time = 0.0f;

        int boltCount = (int)Mathf.Pow(2, BOLT_MAX_GENERATION);
        int size = m_loopCount * m_startPosList.Count;
        m_boltLists = new List<List<tk2dBaseSprite>>(size);
        for(int listIndex = 0; listIndex < size; listIndex++)
        {
            List<tk2dBaseSprite> boltList = GenerateBoltPrefabs(boltCount);
            m_boltLists.Add(boltList);
        }

        m_glowSpriteList = new List<tk2dSlicedSprite>(m_startPosList.Count);
        m_startSpotList = new List<tk2dSprite>(m_startPosList.Count);
        for(int index = 0; index < m_startPosList.Count; index++)
        {
            GameObject obj = (GameObject)GameObject.Instantiate(m_glowPrefab, Vector3.zero, Quaternion.identity);
            obj.transform.parent = m_boltRoot;
            m_glowSpriteList.Add(obj.GetComponent<tk2dSlicedSprite>());

            obj = (GameObject)GameObject.Instantiate(m_spotPrefab, Vector3.zero, Quaternion.identity);
            obj.transform.parent = m_boltRoot;
            m_startSpotList.Add(obj.GetComponent<tk2dSprite>());
        }

        // One end spot is shared by all start points, since every bolt ends at m_targetPoint.
        GameObject spotObj = (GameObject)GameObject.Instantiate(m_spotPrefab, Vector3.zero, Quaternion.identity);
        spotObj.transform.parent = m_boltRoot;
        m_endSpot = spotObj.GetComponent<tk2dSprite>();

        // Everything stays hidden until ShowLightning activates the root.
        m_boltRoot.gameObject.SetActive(false);
    }

    void Update()
    {
        // In loop mode the path built by ShowLightning stays fixed; otherwise it is re-randomized
        // while shown.
        if (m_show == false || m_isLoop == true)
            return;

        // Example: BOLT_DELAY 0.4 at 60 frames per second adds about 0.042 per frame, so a new
        // path appears roughly every 24 frames.
        m_time += Time.deltaTime / BOLT_DELAY;
        if (m_time > 1.0f)
        {
            UpdateLightningPoints();
            m_time -= 1.0f;
        }
    }

	// 이걸 호출하는 쪽에서 SetTarget등으로 원하는 위치(targetPoint)를 지정.
    public void ShowLightning()
    {
        ShowLightning(m_targetPoint);
    }

    /// <summary>
    /// Each call starts an independent coroutine, so an earlier timer still calls HideLightning
    /// even if the bolt was shown again in the meantime.
    /// </summary>
    public void ShowLightning(float hideAfterSec)
    {
        StartCoroutine(ShowLightningCoroutine(hideAfterSec));
    }

    /// <summary>
    /// Uses the target already stored by SetTarget, then waits in scaled game time via
    /// WaitForSeconds before hiding.
    /// </summary>
    public IEnumerator ShowLightningCoroutine(float hideAfterSec)
    {
        ShowLightning(m_targetPoint);
        yield return new WaitForSeconds(hideAfterSec);
        HideLightning();
    }

    /// <summary>
    /// Stores the target first because both spot placement and path generation read m_targetPoint;
    /// the root is activated only after all sprites are placed.
    /// </summary>
    public void ShowLightning(Vector2 target)
    {
        m_show = true;
        SetTarget(target);
        UpdateSpotsPosition();
        UpdateLightningPoints();
        m_boltRoot.gameObject.SetActive(true);
    }

    public void SetColorVariation(int variation)
    {
        string boltString = "eft_power_light";
        string cornerString = "eft_card_lightling_corner";
        string glowString = "eft_card_lightling_glow";

        // Any positive variation switches every bolt, glow and spot sprite to the names with a 2
        // suffix; zero or a negative value restores the base names.
        if(variation > 0)
        {
            boltString += "2";
            cornerString += "2";
            glowString += "2";
        }

        for(int index = 0; index < m_boltLists.Count; index++)
        {
            for(int obj = 0; obj < m_boltLists[index].Count; obj++)
            {
                m_boltLists[index][obj].SetSprite(boltString);
            }
        }

        for(int index = 0; index < m_glowSpriteList.Count; index++)
        {
            m_glowSpriteList[index].SetSprite(glowString);
        }
        
        for(int index = 0; index < m_startSpotList.Count; index++)
        {
            m_startSpotList[index].SetSprite(cornerString);
        }

        m_endSpot.SetSprite(cornerString);
    }

    public void SetIsGlowVisible(bool value)
    {
        for(int index = 0; index < m_glowSpriteList.Count; index++)
        {
            m_glowSpriteList[index].gameObject.SetActive(value);
        }
    }

    public void SetIsSpotVisible(bool showStartSpot, bool showEndSpot)
    {
        // Iterates by start-position count, which Awake made equal to the start spot list size.
        for(int index = 0; index < m_startPosList.Count; index++)
        {
            m_startSpotList[index].gameObject.SetActive(showStartSpot);
        }
        m_endSpot.gameObject.SetActive(showEndSpot);
    }

    public void SetStartPosition(Vector2 pos)
    {
        // Only the first start point changes, and the list must hold at least one entry; bolts and
        // glow follow on the next redraw, start spots only on the next ShowLightning with a
        // target.
        m_startPosList[0] = pos;
    }

    public void SetTarget(Vector2 target)
    {
        // Does not redraw; ShowLightning and the timed redraws pick up the new value.
        m_targetPoint = target;
    }

    public void HideLightning()
    {
        m_show = false;
        // Resetting the timer makes the next show wait a full BOLT_DELAY before its first
        // re-randomization.
        m_time = 0;
        m_boltRoot.gameObject.SetActive(false);
    }

    void UpdateLightningPoints()
    {
        for(int posIndex = 0; posIndex < m_startPosList.Count; posIndex++)
        {
            for(int loopIndex = 0; loopIndex < m_loopCount; loopIndex++)
            {
                List<Segment> seg = GenerateLightningPoints(m_startPosList[posIndex], m_targetPoint);
                // Each start point owns m_loopCount consecutive bolt lists, one per layer, and
                // each layer draws its own random path with thickness m_thickScale[loopIndex], so
                // m_thickScale needs at least m_loopCount entries. Example: m_loopCount 2,
                // posIndex 1 and loopIndex 0 select list 2.
                DrawLightningByPoints(seg, m_boltLists[posIndex * m_loopCount + loopIndex], m_thickScale[loopIndex]);
            }
        }
    }

    void UpdateSpotsPosition()
    {
        for(int index = 0; index < m_startPosList.Count; index++)
        {
            m_startSpotList[index].transform.position = m_startPosList[index];
        }
        m_endSpot.transform.position = m_targetPoint;
    }

    List<tk2dBaseSprite> GenerateBoltPrefabs(int count)
    {
        List<tk2dBaseSprite> objList = new List<tk2dBaseSprite>(count);

        for(int index = 0; index < count; index++)
        {
            GameObject obj = (GameObject)GameObject.Instantiate(m_boltPrefab, Vector3.zero, Quaternion.identity);
            obj.transform.parent = m_boltRoot;
            tk2dBaseSprite spriteScript = obj.GetComponent<tk2dBaseSprite>();

            objList.Add(spriteScript);
        }

        return objList;
    }

    /// <summary>
    /// Each generation replaces every segment with two pieces that meet at its displaced midpoint,
    /// so the pieces stay joined end to end from start to target. One segment becomes 2, 4, 8 and
    /// then 16 over four generations; the capacity of 32 is only an initial size.
    /// </summary>
    List<Segment> GenerateLightningPoints(Vector2 start, Vector2 target)
    {
        List<Segment> segList = new List<Segment>(32);
        Segment seg = new Segment(start, target);
        segList.Add(seg);

        for(int generation = 0; generation < BOLT_MAX_GENERATION; generation++)
        {
            List<Segment> newList = new List<Segment>(segList.Count * 2);

            for(int index = 0; index < segList.Count; index++)
            {
                Segment curSeg = segList[index];
                Vector2 changedPoint = new Vector2((curSeg.start.x + curSeg.end.x) * 0.5f, (curSeg.start.y + curSeg.end.y) * 0.5f);

                // The offset is scaled by the dot product of the midpoint's direction from the
                // world origin with the segment's direction, which lies between -1 and 1. A
                // midpoint at the origin, or one perpendicular to the segment, gets no offset;
                // each axis draws its own value between -BOLT_OFFSET and BOLT_OFFSET.
                float dotResult = Vector2.Dot(changedPoint.normalized, (curSeg.end - curSeg.start).normalized);
                float randX = dotResult * ((UnityEngine.Random.Range(-BOLT_OFFSET, BOLT_OFFSET)));
                float randY = dotResult * ((UnityEngine.Random.Range(-BOLT_OFFSET, BOLT_OFFSET)));
                changedPoint.x = changedPoint.x + randX;
                changedPoint.y = changedPoint.y + randY;

                Segment newSeg1 = new Segment(curSeg.start, changedPoint);
                Segment newSeg2 = new Segment(changedPoint, curSeg.end);

                newList.Add(newSeg1);
                newList.Add(newSeg2);
            }

            // Swapping in the new list makes the next generation split the pieces just made.
            segList.Clear();
            segList.AddRange(newList);
        }

        return segList;
    }

    void DrawLightningByPoints(List<Segment> segmentList, List<tk2dBaseSprite> objList, float thickness)
    {
        for(int index = 0; index < segmentList.Count; index++)
        {
            // Needs at least as many sprites in objList as there are segments.
            tk2dBaseSprite obj = objList[index];
            obj.transform.position = segmentList[index].start;

            Vector2 dir = segmentList[index].end - segmentList[index].start;
            // Subtracting 90 degrees turns the sprite's local up axis along the segment; for
            // example dir (0, 10) gives atan2 of 90 degrees and therefore zero rotation.
            float angleInDegrees = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg - 90;
            obj.transform.localEulerAngles = new Vector3(0.0f, 0.0f, angleInDegrees);

            // Length becomes the y scale: segment length in BOLT_SCALE_UNIT units plus a fixed
            // EXTRA_SCALE, so a 40-unit segment with defaults 8 and 0.15 gives 5.15. Thickness
            // sets the x scale, and the z scale is kept.
            float length = dir.magnitude / BOLT_SCALE_UNIT + EXTRA_SCALE;
            obj.transform.localScale = new Vector3(thickness, length, obj.transform.localScale.z);
        }

        // Each glow stretches from its start point toward the target and is at least 100 units
        // tall; a 60-unit distance still gives a height of 100.
        for(int index = 0; index < m_startPosList.Count; index++)
        {
            m_glowSpriteList[index].transform.position = m_startPosList[index];
            Vector2 dir = m_targetPoint - m_startPosList[index];

            Vector2 dim = m_glowSpriteList[index].dimensions;
            dim.y = Mathf.Max(100.0f, dir.magnitude);
            m_glowSpriteList[index].dimensions = dim;
            float angleInDegrees = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg - 90;
            m_glowSpriteList[index].transform.localEulerAngles = new Vector3(0.0f, 0.0f, angleInDegrees);
        }
    }
}
