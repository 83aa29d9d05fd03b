/*
 * Runs the game flow for a level: start-up, moving from tower to tower, finishing a level and
 * death. Start loads PlayerData and generates a level if none is held. RestartGame then lays out
 * the board through BoardManager and builds the first tower. Each cleared tower calls PassStage,
 * which either walks the player to the next tower or, on the last one, advances the level and
 * shows the next-level screen. currentStage is 1-based, while the BoardManager arrays and
 * towerConfig are 0-based, and score changes are copied to UIManager text each time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameManager : MonoBehaviour
{
    public GameObject scenePrefab, playerObject, towerObject;
    public int scoreNow;

    private Tower tower;
    private PlayerData data;
    private BoardManager boardManager;
    private Player player;

    private int currentStage;
    private float playerOffset = 0.1f;

    public static GameManager instance;

    IEnumerator Start()
    {
        instance = this;
        scoreNow = 0;
        UIManager.instance.inScore.text = "0";
        data = PlayerData.GetInstance();
        boardManager = GetComponent<BoardManager>();
        player = playerObject.GetComponent<Player>();
        tower = towerObject.GetComponent<Tower>();
        // PlayerData.GetInstance does not read a config, so one is generated here for the stored
        // level when none is held.
        if (data.config == null) {
            data.config = boardManager.GenerateRandomLevelData(data.level);
        }
        UIManager.instance.inGemCount.text = data.gems.ToString();
        yield return RestartGame();
    }

    private IEnumerator RestartGame() {
        currentStage = 1;

        UIManager.instance.inLevel.text = "Level " + data.level;
        UIManager.instance.inGemCount.text = data.gems.ToString();
        player.Reset();
        // The player stays paused while the board and the first tower are rebuilt, and is only
        // resumed once Refresh has stacked every floor.
        player.Pause();
        boardManager.ResetGameScene(data.config);
        player.StandAt(boardManager.shootPositions[0] + Vector3.up * playerOffset, boardManager.towerPositions[0] + Vector3.up * playerOffset);
        yield return tower.Refresh(data.config.towerConfig[0], boardManager.towerPositions[0]);
        player.Resume();
    }

    public void PassStage() {
        StartCoroutine(NextStage());
    }

    private IEnumerator NextStage() {
        player.Pause();

        // This branch runs when the last tower of the level has been cleared.
        if (currentStage == data.config.towerCount) {
            data.level++;
            data.config = boardManager.GenerateRandomLevelData(data.level);
            // Range excludes 9, so finishing a level adds 5 to 8 gems.
            data.gems += UnityEngine.Random.Range(5, 9);
            data.Save();

            UIManager.instance.inGemCount.text = data.gems.ToString();

            if (scoreNow > data.bestScore) {
                data.bestScore = scoreNow;
            }

            data.Save();
            // The player stays paused here; the callback restarts the game with the new config.
            UIManager.instance.EnterNextCanvas(data.level - 1, scoreNow, data.bestScore, () => { StartCoroutine(RestartGame()); });
        } else {
            data.gems++;
            data.Save();
            UIManager.instance.inGemCount.text = data.gems.ToString();
            currentStage++;
            // After the increment, currentStage - 2 is the tower just cleared and currentStage - 1
            // is the next one. Clearing stage 1 walks the player past towerPositions[0] to
            // shootPositions[1], facing towerPositions[1].
            yield return player.MoveTo(boardManager.towerPositions[currentStage - 2] + Vector3.up * playerOffset
                , boardManager.shootPositions[currentStage - 1] + Vector3.up * playerOffset
                , boardManager.towerPositions[currentStage - 1] + Vector3.up * playerOffset);
            yield return tower.Refresh(data.config.towerConfig[currentStage - 1], boardManager.towerPositions[currentStage - 1]);
            player.Resume();
        }
    }

    public static GameManager GetInstance() {
        return instance;
    }

    private IEnumerator ProcessPlayerDead(Bullet bullet) {
        // A paused player, for example between stages or already dead, only loses the bullet.
        if (!player.IsActive()) {
            Destroy(bullet.gameObject);
            yield break;
        }
        tower.Pause();
        player.Pause();
        yield return bullet.JumpbackTo(playerObject.transform.position);
        Destroy(bullet.gameObject);
        player.PlayDeadAnim();

        if (scoreNow > data.bestScore) {
            data.bestScore = scoreNow;
            data.Save();
        }

        UIManager.instance.EnterOutCanvas(scoreNow, data.bestScore, () => { StartCoroutine(RestartGame()); });
        // Reset only after the out screen has received the final score.
        scoreNow = 0;
        UIManager.instance.inScore.text = "0";
    }

    public void PlayerDead(GameObject bullet) {
        StartCoroutine(ProcessPlayerDead(bullet.GetComponent<Bullet>()));
    }

    public void PlusScore() {
        // Each floor is worth the level number and a near miss is worth ten times that, so level 3
        // gives 3 and 30.
        scoreNow += data.config.level;
        UIManager.instance.inScore.text = scoreNow.ToString();
    }

    public void PlusNearMissScore() {
        scoreNow += data.config.level * 10;
        UIManager.instance.inScore.text = scoreNow.ToString();
        UIManager.instance.FloatNearMissText(data.config.level * 10);
    }
}
