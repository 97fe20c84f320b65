/*
 * Builds an endless path of square blocks ahead of the player and drops old blocks behind it. A
 * coroutine checks every 0.1 seconds while active is true. It spawns a block when the newest one
 * is within spawn distance and removes the oldest when it is beyond removal distance. BlockObjects
 * holds blocks oldest first, starting with StartBlock. DiamondObjects holds diamonds in spawn
 * order, so removal can pair the oldest diamond with the oldest block.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Utility;

public class PathGenerator : MonoBehaviour {

    /// <summary>
    /// Set in Awake, so it refers to the most recently awakened generator.
    /// </summary>
    public static PathGenerator instance;

    public GameObject StartBlock;
    public Vector3 StartPos;
    public GameObject SingleBlockPrefab;
    public GameObject DiamondPrefab;
    public Vector3 diamondSpawnPosOffset;

    public Transform Player;
    public float extraGapBetweenBlocks = 0f;

    public bool active = true;

    public LinkedList<GameObject> BlockObjects = new LinkedList<GameObject>();
    public LinkedList<GameObject> DiamondObjects = new LinkedList<GameObject>();

    public float distanceToRemoveLastBlock = 6f;
    public float distanceToSpawnNewBlock = 15f;
    public float maxDistanceFromMiddle = 12f;
    public float timeToRemoveLastBlock = 0.45f;
    public float heightToLowerLastBlock = -25;
    public float spawnDiamondProbability = 0.3f;

    void Awake()
    {
        instance = this;
    }

    // Use this for initialization
    void Start ()
    {
        StartCoroutine(BlocksGeneratorRoutine());

        // The coroutine waits 0.1 seconds before its first check, so StartBlock is already in the
        // list before any spawn or removal decision.
        BlockObjects.AddFirst(StartBlock);
    }

    private bool ShouldRemoveLastBlock() {
        // Requiring more than one block means removal never empties the list, so First and Last
        // stay valid.
        return (BlockObjects.Count > 1) && 
        (Distance.Get1DDistance(BlockObjects.First.Value.transform, Player.transform) > distanceToRemoveLastBlock);
    }

    private bool ShouldSpawnNewBlock() {
        // With fewer than two blocks a spawn is always requested.
        return (BlockObjects.Count < 2) ||
            (Distance.Get1DDistance(BlockObjects.Last.Value.transform, Player.transform) < distanceToSpawnNewBlock);
    }

    private void SpawnDiamond(Vector3 basePos)
    {
        GameObject diamond = Instantiate(this.DiamondPrefab, basePos + this.diamondSpawnPosOffset, Quaternion.identity);
        this.DiamondObjects.AddLast(diamond);
    }

    private void SpawnNewBlock() {
        GameObject obj = Instantiate(SingleBlockPrefab);
        // The integer form of Random.Range excludes the upper bound, so this yields -1 or 1, the
        // side of the diagonal step.
        int onLeft = Random.Range(0, 2) * 2 - 1;
        Vector3 spawnPos = BlockObjects.Count > 0 ? BlockObjects.Last.Value.transform.position : StartPos;
        // Blocks are rotated 45 degrees, so each step is scale times sqrt(2)/2 on x and z; with
        // scale 1 that is about 0.707 on each axis.
        spawnPos += new Vector3(
                SingleBlockPrefab.transform.localScale.x * Mathf.Sqrt(2) / 2 * onLeft, 
                0, 
                SingleBlockPrefab.transform.localScale.z * Mathf.Sqrt(2) / 2);

        // Only sideways drift is limited: if the step would pass maxDistanceFromMiddle on x, the
        // other side is taken instead.
        if (Mathf.Abs(spawnPos.x) > maxDistanceFromMiddle) {
            onLeft = -1 * onLeft;
            spawnPos = BlockObjects.Count > 0 ? BlockObjects.Last.Value.transform.position : StartPos;
            spawnPos += new Vector3(
                    SingleBlockPrefab.transform.localScale.x * Mathf.Sqrt(2) / 2 * onLeft,
                    0, 
                    SingleBlockPrefab.transform.localScale.z * Mathf.Sqrt(2) / 2);
        }

        // Height is reset so every block and diamond uses StartPos.y, even while the previous
        // block is still rising or sinking.
        spawnPos.y = StartPos.y;
        spawnPos += new Vector3(onLeft * extraGapBetweenBlocks, 0, extraGapBetweenBlocks);

        if (Random.Range(0.0f, 1f) < this.spawnDiamondProbability)
        {
            // The diamond is placed at the block's final position, before the block is moved below
            // it.
            SpawnDiamond(spawnPos);
        }

        // The block starts 20 units low, and MoveAdd is given the matching 20-unit upward offset
        // over 0.5 seconds.
        spawnPos += new Vector3(0, -20, 0);

        obj.transform.localScale = SingleBlockPrefab.transform.localScale;
        obj.transform.rotation = Quaternion.Euler(0,45,0);
        obj.transform.position = spawnPos;
        obj.MoveAdd(new Vector3(0, 20, 0), 0.5f, 0, EaseType.easeOutCubic);

        BlockObjects.AddLast(obj);
    }

    private void RemoveBlock(GameObject block) {
        // The oldest diamond sinks with the oldest block only when its position minus the offset
        // has nearly the same squared length as that block's position.
        if (
            DiamondObjects.Count > 0 
            && DiamondObjects.First.Value 
            && BlockObjects.First.Value 
            && Mathf.Abs((DiamondObjects.First.Value.transform.position - diamondSpawnPosOffset).sqrMagnitude
            - BlockObjects.First.Value.transform.position.sqrMagnitude) < 0.1f
        )
        {
            LeanTween.moveY(DiamondObjects.First.Value, DiamondObjects.First.Value.transform.position.y + heightToLowerLastBlock, timeToRemoveLastBlock)
                .setEase(LeanTweenType.easeInCubic);
            GameObject.Destroy(DiamondObjects.First.Value, timeToRemoveLastBlock);
            DiamondObjects.RemoveFirst();
        }
        else if (DiamondObjects.Count > 0 && DiamondObjects.First.Value == null)
        {
            // A destroyed diamond at the front, which Unity reports as null, is dropped so later
            // checks see the next one.
            DiamondObjects.RemoveFirst();
        }

        // Always acts on the oldest block, BlockObjects.First, sinking it and destroying it when
        // the tween time ends.
        LeanTween.moveY(BlockObjects.First.Value, BlockObjects.First.Value.transform.position.y + heightToLowerLastBlock, timeToRemoveLastBlock)
            .setEase(LeanTweenType.easeInCubic);
        GameObject.Destroy(BlockObjects.First.Value, timeToRemoveLastBlock);
        BlockObjects.RemoveFirst();
    }

    IEnumerator BlocksGeneratorRoutine ()
    {
        while (true)
        {
            yield return new WaitForSeconds(0.1f);

            if (!active)
                continue;

            if (ShouldSpawnNewBlock())
            {// if the total distance between blocks is too short, spawn a new block
                SpawnNewBlock();
            }

            // if the distance from the player is too far, remove the last block
            if (ShouldRemoveLastBlock())
            {
                RemoveBlock(BlockObjects.Last.Value);
            }
        }
    }
}
