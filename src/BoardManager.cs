/*
 * Builds the random data for a level and lays out its towers in the scene. GenerateRandomLevelData
 * fills a LevelConfig with one TowerConfig per tower. ResetGameScene reads that config and clones
 * the base scene piece once for each extra tower. It fills the shootPositions, towerPositions,
 * textMeshes and gems arrays, each indexed by stage minus one. GameManager reads the position
 * arrays to place and move the player, and Tower reads textMeshes and gems through the static
 * instance, so ResetGameScene must run before any tower of that level is refreshed.
 */
using System;
using UnityEngine;

public class BoardManager : MonoBehaviour
{
    public GameObject gemPrefab, chestPrefab, sceneObject, sceneBaseObject, sceneSummon, gemsParent;
    public Vector3[] shootPositions, towerPositions;
    public TextMesh[] textMeshes;
    public GameObject[] gems;

    /// <summary>
    /// Set in Awake; Tower reaches the per-stage label and gem arrays through it.
    /// </summary>
    public static BoardManager instance;
    private Color[] colors = new Color[] { Color.yellow, Color.gray, Color.blue, Color.red, Color.green, Color.magenta, Color.cyan };

    private void Awake()
    {
        instance = this;
    }

    private Vector3 GetOriginShootPosition() {
        return sceneBaseObject.transform.Find("BasePath").position;
    }

    private Vector3 GetOriginTowerPosition() {
        return sceneBaseObject.transform.Find("Base").position;
    }

    public LevelConfig GenerateRandomLevelData(int level) {
        LevelConfig config = new LevelConfig();
        config.level = level;
        // Range with int arguments excludes its maximum, so the count runs from 2 up to 1 +
        // (int)log3(level); any level below 3 gives a log under 1, so the call is Range(2, 2),
        // which returns 2.
        config.towerCount = UnityEngine.Random.Range(2, 2 + (int)Mathf.Log(level, 3));

        // The colors table is not read; level colours come from Random.value instead.
        config.color1 = new Color(UnityEngine.Random.value, UnityEngine.Random.value, UnityEngine.Random.value);
        config.color2 = new Color(UnityEngine.Random.value, UnityEngine.Random.value, UnityEngine.Random.value);

        config.towerAngle = new int[config.towerCount];
        config.floorObjectIndex1 = UnityEngine.Random.Range(0, 100);
        config.floorObjectIndex2 = UnityEngine.Random.Range(0, 100);

        // Each tower turns 30 degrees left or right from the previous one; ResetGameScene sums
        // these from index 1, so entry 0 does not change the layout.
        for (int i = 0; i < config.towerCount; i++) {
            config.towerAngle[i] = UnityEngine.Random.Range(0, 2) == 0 ? 30 : -30;
        }

        config.towerConfig = new TowerConfig[config.towerCount];
        for (int i = 0; i < config.towerCount; i++) {
            TowerConfig towerConfig = new TowerConfig();
            towerConfig.color1 = config.color1;
            towerConfig.color2 = config.color2;
            // Between 30 and 59 floors.
            towerConfig.floorCount = UnityEngine.Random.Range(30, 60);
            towerConfig.floorObjectIndex1 = config.floorObjectIndex1;
            towerConfig.floorObjectIndex2 = config.floorObjectIndex2;
            towerConfig.stage = i + 1;

            // Only the last tower of a level holds the chest.
            if (i == config.towerCount - 1) {
                towerConfig.isChest = true;
            }

            // TowerConfig is a class, so setting circle1 below still reaches this array entry.
            config.towerConfig[i] = towerConfig;

            CircleConfig circle1 = new CircleConfig();
            circle1.moveModeIndex = UnityEngine.Random.Range(0, 4);

            circle1.wallIndexes = new int[4];
            // Each of the four wall slots gets a prefab index from 0 to 2 about half the time, and
            // is otherwise left at -1 for no wall.
            for (int j = 0; j < 4; j++) {
                circle1.wallIndexes[j] = UnityEngine.Random.Range(0, 2) == 0 ? UnityEngine.Random.Range(0, 3) : -1;
            }

            // Guarantees at least one wall, placed in slot 0.
            if (circle1.wallIndexes[0] == -1 && circle1.wallIndexes[1] == -1 && circle1.wallIndexes[2] == -1 && circle1.wallIndexes[3] == -1) {
                circle1.wallIndexes[0] = 2;
            }

            towerConfig.circle1 = circle1;
        }

        return config;
    }

    public void ResetGameScene(LevelConfig config) {
        // Destroy is deferred to the end of the frame, so the old towers and gems still exist
        // while the new ones are created below.
        foreach (Transform child in sceneSummon.transform) {
            Destroy(child.gameObject);
        }

        foreach (Transform child in gemsParent.transform) {
            Destroy(child.gameObject);
        }

        // Tower 0 reuses the base object already in the scene; only towers 1 onward are cloned.
        shootPositions = new Vector3[config.towerCount];
        shootPositions[0] = GetOriginShootPosition();

        towerPositions = new Vector3[config.towerCount];
        towerPositions[0] = GetOriginTowerPosition();

        textMeshes = new TextMesh[config.towerCount];
        textMeshes[0] = sceneBaseObject.transform.Find("Text").GetComponent<TextMesh>();

        gems = new GameObject[config.towerCount];

        if (config.towerConfig[0].isChest) {
            // The gem or chest starts 0.12 above the tower base, and Tower lifts it as floors are
            // built.
            gems[0] = Instantiate(chestPrefab, towerPositions[0] + Vector3.up * 0.12f, Quaternion.identity, gemsParent.transform);
        } else {
            gems[0] = Instantiate(gemPrefab, towerPositions[0] + Vector3.up * 0.12f, Quaternion.identity, gemsParent.transform);
        }

        float angle = 0f;

        if (config.towerCount > 1) {
            for (int i = 1; i < config.towerCount; i++) {
                // Angles accumulate: towerAngle 30 then -30 gives yaw 30 for tower 1 and yaw 0 for
                // tower 2.
                angle += config.towerAngle[i];
                Quaternion q = Quaternion.Euler(0, angle, 0);

                // Each clone is placed one unit along its yaw from the previous tower's base. Its
                // BasePath, Base and Text children supply this tower's entries.
                GameObject gameScene = Instantiate(sceneBaseObject, towerPositions[i - 1] + q * Vector3.forward, q, sceneSummon.transform);
                shootPositions[i] = gameScene.transform.Find("BasePath").position;
                towerPositions[i] = gameScene.transform.Find("Base").position;
                textMeshes[i] = gameScene.transform.Find("Text").GetComponent<TextMesh>();

                if (config.towerConfig[i].isChest) {
                    gems[i] = Instantiate(chestPrefab, towerPositions[i] + Vector3.up * 0.12f, q, gemsParent.transform);
                } else {
                    gems[i] = Instantiate(gemPrefab, towerPositions[i] + Vector3.up * 0.12f, q, gemsParent.transform);
                }
            }
        }
    }
}
