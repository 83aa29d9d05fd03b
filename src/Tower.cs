/*
 * Builds and runs the single tower the player is shooting at. Refresh clears the previous stack,
 * spawns a ring of walls and a stack of floors for the given TowerConfig over several frames, and
 * then activates the tower. While the tower is active, Update spins the stack, the gem and the
 * wall ring. OnTriggerEnter turns incoming hits into removed floors, score and a lower
 * remaining-hit count. It shares the per-stage gem and label from BoardManager.instance, indexed
 * by stage minus one, and calls GameManager.PassStage when the count reaches zero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Tower : MonoBehaviour
{
    public GameObject[] floor;
    public TowerConfig config;
    /// <summary>
    /// Hits left to clear the tower. While floors remain it is 1 more than floorNowCount, or 20
    /// more for a chest, because both branches lower the two together.
    /// </summary>
    public int hitNeed;
    public GameObject[] wall;
    public AnimationCurve[] curveModes;

    /// <summary>
    /// Drives the wall ring's curve; Refresh resets it to 0.
    /// </summary>
    private float timer;
    private GameObject gemNow;
    private GameObject[] floorNow;
    private int floorNowCount;
    private GameObject circle1, circle2;
    private GameObject building;
    private bool isActive;
    private float floorHeight = 0.14f;
    private float buildingRotateSpeed = 20f;
    private int thunderDestroy = 5;

    private void Update()
    {
        if (isActive) {
            timer += Time.deltaTime;
            if (config.circle1 != null) {
                // The curve value is a fraction of a turn, so 0.25 gives 90 degrees; moveModeIndex
                // wraps around the available curves.
                float ang = curveModes[config.circle1.moveModeIndex % (curveModes.Length)].Evaluate(timer) * 360;
                circle1.transform.localRotation = Quaternion.Euler(0, ang, 0);
            }
            // The building and the gem spin at 20 degrees per second.
            building.transform.Rotate(Vector3.up, buildingRotateSpeed * Time.deltaTime);
            gemNow.transform.Rotate(Vector3.up, buildingRotateSpeed * Time.deltaTime);
        }
    }

    private void OnTriggerEnter(Collider collider) {
        // Every entering collider is destroyed, even while the tower is inactive; Destroy is
        // deferred, so the collider's layer can still be read below.
        Destroy(collider.gameObject);
        if (collider.gameObject.layer == 8 && isActive) {
            // Hits that arrive after the count reaches zero are ignored.
            if (hitNeed <= 0) {
                return;
            }
            hitNeed--;
            SoundManager.instance.PlayHitSound();
            BoardManager.instance.textMeshes[config.stage - 1].text = hitNeed.ToString();

            // Once the floors are gone, hits only lower hitNeed.
            if (floorNowCount > 0) {
                floorNowCount--;
                // When the last floor is removed, the wall ring is hidden so it no longer blocks
                // shots.
                if (floorNowCount == 0) {
                    if (circle1) {
                        circle1.SetActive(false);
                    }
                    if (circle2) {
                        circle2.SetActive(false);
                    }
                }
                // The highest index is the lowest floor, so floors are removed from the bottom and
                // the stack sinks by one floor height.
                floorNow[floorNowCount].GetComponent<Floor>().ProcessFade(floorHeight);
                building.transform.Translate(Vector3.down * floorHeight);
                gemNow.transform.Translate(Vector3.down * floorHeight);
                GameManager.GetInstance().PlusScore();
            }

            // For example, 40 floors and no chest give hitNeed 41, so the 41st hit passes the
            // stage; a chest needs 20 more hits after the last floor.
            if (hitNeed == 0) {
                GameManager.GetInstance().PassStage();
                gemNow.SetActive(false);
            }
        } else if (collider.gameObject.layer == 11 && isActive) {
            if (hitNeed <= 0) {
                return;
            }
            // The number of floors this shot will actually remove, capped at thunderDestroy.
            int thunderDestroyReal = floorNowCount >= thunderDestroy ? thunderDestroy : floorNowCount;
            if (floorNowCount > 0) {
                for (int i = 0; i < thunderDestroy; i++) {
                    if (floorNowCount > 0) {
                        floorNowCount--;
                        hitNeed--;
                        // Each fading floor is lifted by the whole drop of this shot. With 5
                        // floors the building sinks 5 × 0.14 = 0.7 across the loop and each fading
                        // floor is raised 0.7, so each one stays where it was.
                        floorNow[floorNowCount].GetComponent<Floor>().ProcessFade(thunderDestroyReal * floorHeight);
                        building.transform.Translate(Vector3.down * floorHeight);
                        gemNow.transform.Translate(Vector3.down * floorHeight);
                        GameManager.GetInstance().PlusScore();
                    } else {
                        break;
                    }
                }
                if (floorNowCount == 0) {
                    if (circle1) {
                        circle1.SetActive(false);
                    }
                    if (circle2) {
                        circle2.SetActive(false);
                    }
                }
                
            } else {
                // With no floors left, the shot removes up to 5 hits and never takes the count
                // below zero.
                hitNeed = Mathf.Max(0, hitNeed - thunderDestroy);
            }
            BoardManager.instance.textMeshes[config.stage - 1].text = hitNeed.ToString();
            if (hitNeed == 0) {
                GameManager.GetInstance().PassStage();
                gemNow.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Destroying the building also removes any floors still on it.
    /// </summary>
    private void CleanAll() {
        if (circle1) {
            Destroy(circle1);
        }

        if (circle2) {
            Destroy(circle2);
        }

        if (building) {
            Destroy(building);
        }
        
    }

    public IEnumerator Refresh(TowerConfig _config, Vector3 pos) {
        config = _config;
        transform.position = pos;

        CleanAll();

        timer = 0;
        gemNow = BoardManager.instance.gems[config.stage - 1];

        // The extra 1 or 20 hits come after the floors.
        hitNeed = config.floorCount + (config.isChest ? 20 : 1);
        BoardManager.instance.textMeshes[config.stage - 1].text = config.isChest ? "20" : "1";

        if (config.circle1 != null) {
            circle1 = new GameObject();
            circle1.transform.parent = transform;
            // The ring sits 0.24 below the tower origin, and slot i is turned 90 × i degrees.
            circle1.transform.localPosition = Vector3.down * 0.24f;
            circle1.transform.localRotation = Quaternion.identity;

            for (int i = 0; i < config.circle1.wallIndexes.Length; i++) {
                int currentWallIndex = config.circle1.wallIndexes[i];
                if (config.circle1.wallIndexes[i] != -1) {
                    GameObject wallGO = Instantiate(wall[currentWallIndex % wall.Length], circle1.transform);
                    wallGO.transform.localPosition = Vector3.zero;
                    float wallAngle = 90f * i;
                    wallGO.transform.localRotation = Quaternion.Euler(0, wallAngle, 0);
                }
            }
        }

        building = new GameObject();
        building.transform.parent = transform;
        building.transform.localRotation = Quaternion.identity;
        building.transform.localPosition = Vector3.zero;

        isActive = false;

        floorNowCount = config.floorCount;
        // Floor i sits at -0.14 × i locally while the building rises 0.14 per floor, so each new
        // floor appears at the base and pushes the earlier ones up, leaving floorNow[0] on top.
        floorNow = new GameObject[floorNowCount];
        for (int i = 0; i < config.floorCount; i++) {
            GameObject currentFloor = Instantiate(floor[config.floorObjectIndex1 % floor.Length], building.transform);
            currentFloor.transform.localPosition = new Vector3(0, -floorHeight * i, 0);
            currentFloor.transform.localRotation = Quaternion.Euler(0, 45 * i, 0);

            // Floors alternate between the two colours by index.
            currentFloor.GetComponent<Floor>().SetColor(i % 2 == 0 ? config.color1 : config.color2);

            floorNow[i] = currentFloor;
            building.transform.Translate(Vector3.up * floorHeight);
            building.transform.Rotate(Vector3.up, 3);
            // The label counts up during the build and ends equal to hitNeed.
            BoardManager.instance.textMeshes[config.stage - 1].text = (i + 1 + (config.isChest ? 20 : 1)).ToString();

            // The gem rises and turns with the building so it stays on top.
            gemNow.transform.Translate(Vector3.up * floorHeight);
            gemNow.transform.Rotate(Vector3.up, 3);

            // Each floor takes two frames, so 40 floors take 80 frames, and the tower stays
            // inactive and ignores hits during that time.
            yield return null;
            yield return null;
        }

        isActive = true;
    }

    public void Pause() {
        isActive = false;
    }
}
