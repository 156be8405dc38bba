/*
 * Scrolls a side-scrolling scene leftward past the player. Ground tiles, backdrop pieces, the door
 * and the reward all sit under groundCon and move by scrollSpeed each frame while isPlaying is
 * true. Ground tiles and backdrops leaving the left edge are disabled and pooled for reuse. Timers
 * spawn new scenery beyond the right edge, and a door is spawned early enough to reach the player
 * at each time in stateChangeTimes. A reward spawned ahead of rewardTime stops play when it
 * reaches mid-screen. GameManager reads forceStop and bonusController and sets stopGenerateItem.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SceneManager : MonoBehaviour 
{

    const float XOffsetBeforeCull = 5.0f;

    public float scrollSpeed;

    public Transform groundCon;

    public List<Sprite> m_GroundTileSprites = new List<Sprite>();

    public List<Sprite> m_DistantTileSpritesAlongGround = new List<Sprite>();
    public List<Sprite> m_ForegroundTileSpritesAlongGround = new List<Sprite>();

    public List<Sprite> m_DistantTileSpritesDefault = new List<Sprite>();

    public float minGenerateDistantAlongGroundInterval = 2f;
    public float maxGenerateDistantAlongGroundInterval = 5f;

    public float minGenerateDistantDefaultInterval = 2f;
    public float maxGenerateDistantDefaultInterval = 5f;

    public List<ItemBase> groundTilePrefabs;

    /// <summary>
    /// Recycled ground tiles keyed by prefab index, so a tile is only reused for the same prefab.
    /// </summary>
    private Dictionary<int, Stack<ItemBase>> m_GroundTileMap = new Dictionary<int, Stack<ItemBase>>();
    /// <summary>
    /// Holds the tiles left to right; the front tile is the only one checked for leaving the
    /// screen.
    /// </summary>
    private Queue<ItemBase> m_GroundTiles = new Queue<ItemBase>();

    private List<ItemBase> m_DistantTileList = new List<ItemBase>();
    private List<ItemBase> m_DefaultTileList = new List<ItemBase>();
    /// <summary>
    /// Extra speed per backdrop, parallel by index to m_DefaultTileList; MoveItems removes from
    /// both together.
    /// </summary>
    private List<float> m_DefaultTileSpeedOffset = new List<float>();
    /// <summary>
    /// Shared by both backdrop lists, since both instantiate distantTilePrefab and reassign the
    /// sprite on reuse.
    /// </summary>
    private Stack<ItemBase> m_DistantTilesPool = new Stack<ItemBase>();

    public ItemBase distantTilePrefab;
    public ItemBase doorPrefab;

    const string ForegroundLayer = "Foreground";
    const string DistantViewLayer = "DistantView";

    public ItemBase rewardPrefab;

    private Vector2 m_ScreenSize;

    private float m_GroundTileWidth;
    private float m_GroundTileHeight;

    private ItemBase m_LastGenerateGroundItem;
    private float m_GroundY;


    //Door
    public List<float> stateChangeTimes = new List<float>();

    private ItemBase m_Door;
    /// <summary>
    /// Index into stateChangeTimes of the next door to spawn.
    /// </summary>
    private int m_SceneState = 0;
    private float m_Time = 0;
    /// <summary>
    /// Seconds a door takes to scroll from its spawn point to the player, computed in Awake.
    /// </summary>
    private float doorPreLoadTime = 0;
    private float rewardPreloadTime = 0;
    private bool m_NoMoreDoor;

    //reward
    public float rewardTime;

    private ItemBase m_Reward;
    private bool m_RewardInited;

    private float m_NextGenerateDistantAlongGroundInterval;
    private float m_TimeFromLastGenerateDistantAlongGround;
    private float m_NextGenerateDistantDefaultInterval;
    private float m_TimeFromLastGenerateDistantDefault;

    private int m_ForegroundLayerID;
    private int m_DistantViewLayerID;

    public PlayerController player;

    public float groundYAdjust;

    public bool isPlaying;
    public bool forceStop;
    public bool stopGenerateItem;

    [System.NonSerialized]
    public BonusController bonusController;

    private void Awake()
    {
        // Visible world size of the orthographic camera; size 5 at a 16:9 aspect gives 17.78 by
        // 10.
        var cameraHeight = Camera.main.orthographicSize * 2;
        m_ScreenSize = new Vector2(Camera.main.aspect * cameraHeight, cameraHeight);

        m_ForegroundLayerID = SortingLayer.NameToID(ForegroundLayer);
        m_DistantViewLayerID = SortingLayer.NameToID(DistantViewLayer);

        // GenerateItems reads m_GroundY, which GenerateGround sets, so this order is required.
        GenerateGround();
        GenerateItems();

        // Converts the player position into groundCon's space, where spawn x is the screen width
        // plus the item width.
        var localPos = groundCon.InverseTransformPoint(player.GetPosition());
        // Distance from spawn to the player divided by speed. With screen width 17.78, door width
        // 2, player local x 3.56 and speed 3, it is (17.78 + 2 - 3.56) / 3 ≈ 5.41 s.
        doorPreLoadTime = (m_ScreenSize.x + doorPrefab.sr.bounds.size.x - localPos.x) / scrollSpeed;
        rewardPreloadTime = (m_ScreenSize.x + rewardPrefab.sr.bounds.size.x - localPos.x) / scrollSpeed;

        // Only this interval is randomised here; the default-backdrop interval starts at 0, so the
        // first playing frame spawns one.
        m_NextGenerateDistantAlongGroundInterval = Random.Range(minGenerateDistantAlongGroundInterval, maxGenerateDistantAlongGroundInterval);
    }

    private void Update()
    {
        if (!isPlaying) return;

        var offsetX = Time.deltaTime * scrollSpeed;

        // All tiles move together, so they stay one tile width apart.
        foreach (var item in m_GroundTiles)
        {
            MoveItem(item.transform, offsetX);
        }

        var firstItem = m_GroundTiles.Peek();
        // Local x below minus half a tile means the tile's right edge has passed the left screen
        // edge, since groundCon's origin sits there.
        if (firstItem.transform.localPosition.x < -m_GroundTileWidth * 0.5f)
        {
            // At most one tile is recycled per frame, and it goes to the stack for its prefab
            // index.
            firstItem = m_GroundTiles.Dequeue();

            var stack = default(Stack<ItemBase>);
            if (!m_GroundTileMap.TryGetValue(firstItem.index, out stack))
            {
                stack = new Stack<ItemBase>();
                m_GroundTileMap.Add(firstItem.index, stack);
            }
            stack.Push(firstItem);

            var newItem = GetRandGroundTile();
            // The new tile goes one width right of the last one, keeping the strip contiguous.
            newItem.transform.localPosition = m_LastGenerateGroundItem.transform.localPosition + new Vector3(m_GroundTileWidth, 0, 0);
            m_GroundTiles.Enqueue(newItem);
            m_LastGenerateGroundItem = newItem;
        }

        MoveItems(m_DistantTileList, m_DistantTilesPool, offsetX);
        MoveItems(m_DefaultTileList, m_DistantTilesPool, offsetX, m_DefaultTileSpeedOffset);

        if (m_Door != null)
        {
            MoveItem(m_Door.transform, offsetX);

            // The door is hidden once a full width past the left edge, but kept for GenerateADoor
            // to reuse.
            if (m_Door.transform.localPosition.x < -m_Door.sr.bounds.size.x)
            {
                m_Door.gameObject.SetActive(false);
            }
        }

        if (m_Reward != null)
        {
            MoveItem(m_Reward.transform, offsetX);

            // Local x below half the screen width means the reward has crossed the screen centre;
            // forceStop lets GameManager end the run.
            if (m_Reward.transform.localPosition.x < m_ScreenSize.x * 0.5f)
            {
                isPlaying = false;
                forceStop = true;
            }
        }

        GenerateItemCheck();

        // Called only while playing, so m_Time counts play time rather than wall time.
        StateChangeCheck();
    }

    void StateChangeCheck()
    {
        m_Time += Time.deltaTime;

        // stateChangeTimes needs at least one entry. A door spawns doorPreLoadTime before its
        // listed time, so with 20 s and 5.41 s of preload it spawns at 14.59 s. m_NoMoreDoor stops
        // indexing after the last entry.
        if (!m_NoMoreDoor && m_Time + doorPreLoadTime >= stateChangeTimes[m_SceneState])
        {
            GenerateADoor();
            m_SceneState++;

            if (m_SceneState == stateChangeTimes.Count)
            {
                m_NoMoreDoor = true;
            }
        }

        // The reward spawns only once. Scenery spawning stops 5 seconds before that spawn: with
        // rewardTime 60 and 5.41 s of preload, it stops at 49.59 s and the reward appears at 54.59
        // s.
        if (!m_RewardInited && m_Time + rewardPreloadTime >= rewardTime)
        {
            m_RewardInited = true;
            GenerateReward();
        }
        else if (!stopGenerateItem && m_Time + rewardPreloadTime >= rewardTime - 5)
        {
            stopGenerateItem = true;
        }
    }

    void GenerateADoor()
    {
        // A single door object serves every door, so a new door moves the old one if it is still
        // visible.
        if (m_Door == null)
        {
            var go = Instantiate(doorPrefab.gameObject, groundCon);
            m_Door = go.GetComponent<ItemBase>();
        }
        else
        {
            m_Door.gameObject.SetActive(true);
        }

        // groundCon's x is minus half the screen width, so x is one door width past the right
        // edge. The ray from the top edge finds the ground; with no hit, the door keeps the
        // position it had.
        var x = groundCon.position.x + m_ScreenSize.x + doorPrefab.sr.bounds.size.x;
        var hit = Physics2D.Raycast(new Vector2(x, m_ScreenSize.y * 0.5f), Vector2.down, m_ScreenSize.y);
        if (hit.collider != null)
        {
            // The door is raised by half its height from the hit point so that it stands on the
            // ground.
            m_Door.transform.position = new Vector3(x, hit.point.y + m_Door.sr.bounds.size.y * 0.5f, 0);
        }
    }

    void GenerateReward()
    {
        var go = Instantiate(rewardPrefab.gameObject, groundCon);

        // This is the reference GameManager waits on before it can leave play.
        bonusController = go.GetComponent<BonusController>();

        m_Reward = go.GetComponent<ItemBase>();

        var x = groundCon.position.x + m_ScreenSize.x + rewardPrefab.sr.bounds.size.x;
        var hit = Physics2D.Raycast(new Vector2(x, m_ScreenSize.y * 0.5f), Vector2.down, m_ScreenSize.y);
        if (hit.collider != null)
        {
            m_Reward.transform.position = new Vector3(x, hit.point.y + m_Reward.sr.bounds.size.y * 0.5f, 0);
        }
    }

    void MoveItems(List<ItemBase> itemList, Stack<ItemBase> itemPool, float offsetX, List<float> speedOffsets = null)
    {
        // Iterating backwards lets RemoveAt run without skipping the next item.
        for (int i = itemList.Count - 1; i >= 0; i--)
        {
            var item = itemList[i];
            if (speedOffsets != null)
            {
                offsetX += speedOffsets[i] * Time.deltaTime;
            }

            MoveItem(item.transform, offsetX);

            // An item is retired once its local x is below minus half its width, then reactivated
            // later by GetCachedItem.
            if (item.transform.localPosition.x < -item.sr.bounds.size.x * 0.5f)
            {
                item.gameObject.SetActive(false);
                itemList.RemoveAt(i);
                itemPool.Push(item);
                if (speedOffsets != null)
                    speedOffsets.RemoveAt(i);
            }
        }
    }

    void GenerateGround()
    {
        // Puts groundCon at the view's bottom-left corner, so local x is the distance from the
        // left edge.
        groundCon.position = new Vector3(-m_ScreenSize.x * 0.5f, -m_ScreenSize.y * 0.5f, 0);

        var spriteRenderer = groundTilePrefabs[0].sr; 
        // The first prefab's width spaces every tile.
        m_GroundTileWidth = spriteRenderer.sprite.bounds.size.x;
        m_GroundTileHeight = spriteRenderer.sprite.bounds.size.y;

        // A 17.78-wide view with 2-wide tiles needs 9 tiles; the loop makes 11, giving a spare off
        // the right edge.
        var count = Mathf.CeilToInt(m_ScreenSize.x / m_GroundTileWidth);

        for (int i = 0; i < count + 2; i++)
        {
            var go = GetRandGroundTile();
            m_GroundTiles.Enqueue(go);
            m_LastGenerateGroundItem = go;
            // Tile centres sit at half-tile steps, 7/32 of the screen height above the bottom.
            go.transform.localPosition = new Vector3((i + 0.5f) * m_GroundTileWidth, m_ScreenSize.y * 7f / 32, 0);
        }

        // Top of the tile row minus groundYAdjust, in groundCon's space; default backdrops spawn
        // above it.
        m_GroundY = m_GroundTiles.Peek().transform.localPosition.y + m_GroundTileHeight * 0.5f - groundYAdjust;
    }

    ItemBase GetRandGroundTile()
    {

        var index = Random.Range(0, groundTilePrefabs.Count);


        ItemBase item;
        var stack = default(Stack<ItemBase>);

        // A new instance is made when the prefab has no stack or an empty one. Its index is stored
        // so Update can return it to the right stack.
        if (!m_GroundTileMap.TryGetValue(index, out stack) || stack.Count == 0)
        {
            var go = Instantiate(groundTilePrefabs[index].gameObject, groundCon);
            item = go.GetComponent<ItemBase>();
            item.index = index;
        }
        else
        {
            item = stack.Pop();
        }

        return item;
    }

    Sprite GetRandGroundTileSprite()
    {
        var index = Random.Range(0, m_GroundTileSprites.Count);
        return m_GroundTileSprites[index];
    }

    void MoveItem(Transform itemTran, float offsetX)
    {
        var pos = itemTran.localPosition;
        pos.x -= offsetX;
        itemTran.localPosition = pos;
    }

    void GenerateItemCheck()
    {
        // While stopGenerateItem is set, both spawn timers also stop advancing.
        if (stopGenerateItem) return;
        m_TimeFromLastGenerateDistantAlongGround += Time.deltaTime;
        if (m_TimeFromLastGenerateDistantAlongGround > m_NextGenerateDistantAlongGroundInterval)
        {
            var item = GenerateRandDistantItemAlongGround();
            m_DistantTileList.Add(item);
            m_TimeFromLastGenerateDistantAlongGround = 0;
            m_NextGenerateDistantAlongGroundInterval = Random.Range(minGenerateDistantAlongGroundInterval, maxGenerateDistantAlongGroundInterval);
        }

        m_TimeFromLastGenerateDistantDefault += Time.deltaTime;
        if (m_TimeFromLastGenerateDistantDefault > m_NextGenerateDistantDefaultInterval)
        {
            var item = GenerateRandDistantItemDefault();
            m_DefaultTileList.Add(item);
            m_DefaultTileSpeedOffset.Add(Random.Range(0f, 0.5f));
            m_TimeFromLastGenerateDistantDefault = 0;

            // The next backdrop waits at least the time it takes to scroll twice this item's
            // width, kept between the minimum and the maximum; this limits overlap.
            var timeToPassNextItem = item.sr.bounds.size.x * 2f / scrollSpeed;
            // For an item 3 wide at speed 3 this gives 2 s; the clamps keep it between 2 and 5,
            // and the next interval is drawn from there up to 5.
            timeToPassNextItem = Mathf.Min(timeToPassNextItem, maxGenerateDistantDefaultInterval);
            timeToPassNextItem = Mathf.Max(timeToPassNextItem, minGenerateDistantDefaultInterval);
            m_NextGenerateDistantDefaultInterval = Random.Range(timeToPassNextItem, maxGenerateDistantDefaultInterval);
        }
    }

    void GenerateItems()
    {
        // Random.Range with ints excludes the maximum, so the view is split into 3 to 5 sky spans
        // and 4 to 7 ground spans, with one piece more than spans.
        var defaultNum = Random.Range(3, 6);
        var foremostNum = Random.Range(4, 8);

        var foremostOffsetX = m_ScreenSize.x / foremostNum;
        var contentOffsetX = m_ScreenSize.x / defaultNum;
         
        for (int i = 0; i < foremostNum + 1; i++)
        {    
            // Item i sits i spans in plus up to half a span; the extra item reaches the right
            // edge.
            var item = GenerateRandDistantItemAlongGround(true, foremostOffsetX * i + Random.Range(0f, foremostOffsetX * 0.5f));
            m_DistantTileList.Add(item);
        }

        for (int i = 0; i < defaultNum + 1; i++)
        {
            var item = GenerateRandDistantItemDefault(true, contentOffsetX * i + Random.Range(0f, contentOffsetX * 0.5f));
            m_DefaultTileList.Add(item);
            m_DefaultTileSpeedOffset.Add(Random.Range(0f, 0.5f));
        }
    }
    ItemBase GenerateRandDistantItemAlongGround(bool isInit = false, float offsetX = 0)
    {
        // Random.Range(0, 9) yields 0 to 8, so 6, 7 and 8 pick the foreground: a 3 in 9 chance.
        var isForeground = Random.Range(0, 9) > 5;
        Sprite sprite;
        if (isForeground)
        {
            sprite = m_ForegroundTileSpritesAlongGround[Random.Range(0, m_ForegroundTileSpritesAlongGround.Count)];
        }
        else
        {         
            sprite = m_DistantTileSpritesAlongGround[Random.Range(0, m_DistantTileSpritesAlongGround.Count)];
        }

        var item = GetCachedItem(m_DistantTilesPool, distantTilePrefab.gameObject);
        item.sr.sprite = sprite;
        var width = item.sr.bounds.size.x;
        var height = item.sr.bounds.size.y;

        // Initial items use the given offset from groundCon; later ones spawn one item width past
        // the right edge.
        var x = groundCon.position.x + (isInit ? offsetX : m_ScreenSize.x + width);
        // Drops a ray from the top edge onto the ground; with no hit, a pooled item keeps its old
        // position.
        var hit = Physics2D.Raycast(new Vector2(x, m_ScreenSize.y * 0.5f), Vector2.down, m_ScreenSize.y);
        if (hit.collider != null)
        {
            item.transform.position = new Vector3(x, hit.point.y + height * 0.5f, 0);
        }
        // The layer is set every time because a pooled item may carry the other layer from its
        // last use.
        item.sr.sortingLayerID = isForeground ? m_ForegroundLayerID : m_DistantViewLayerID; 

        return item;
    }

    ItemBase GenerateRandDistantItemDefault(bool isInit = false, float offsetX = 0)
    {

        var sprite = m_DistantTileSpritesDefault[Random.Range(0, m_DistantTileSpritesDefault.Count)];

        var item = GetCachedItem(m_DistantTilesPool, distantTilePrefab.gameObject);
        item.sr.sprite = sprite;

        var width = item.sr.bounds.size.x;
        var height = item.sr.bounds.size.y;
        // Default backdrops are placed in local space directly, without a raycast.
        var x = isInit ? offsetX : m_ScreenSize.x + width;
        // y runs from halfway between the ground line and the top, up to the top minus half the
        // item. With ground 2.5, height 10 and an item 1 high, that is 6.25 to 9.5.
        var y = Random.Range(m_GroundY + (m_ScreenSize.y - m_GroundY) * 0.5f, m_ScreenSize.y - height * 0.5f);

        item.transform.localPosition = new Vector3(x, y, 0);
        return item;
    }

    ItemBase GetCachedItem(Stack<ItemBase> itemStack , GameObject prefab)
    {
        ItemBase item;
        if (itemStack.Count == 0)
        {
            var go = GameObject.Instantiate(prefab, groundCon);
            item = go.GetComponent<ItemBase>();
        }
        else
        {
            item = itemStack.Pop();
            // Pooled items were disabled when retired, so they are reactivated here.
            item.gameObject.SetActive(true);
        }

        return item;
    }
}
