/*
 * Controls the shooter: it keeps the follow camera behind it, fires rate-limited bullets while the
 * button is held, fills an energy bar for a thunder shot and moves between towers. GameManager
 * drives it through Reset, Pause, Resume, StandAt and MoveTo, and FireButton switches firing on
 * and off. isActive gates firing, energy changes and thunder, so none of them happen between Pause
 * and Resume.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Player : MonoBehaviour
{
    public GameObject followCamera, bullet, thunder, progressBar;

    private float lastFireTime, fireBreak = 0.1f;
    private bool firing, isActive;
    private float energyBar;
    private bool energyFull;
    private Material progressMaterial;

    private void Awake()
    {
        progressMaterial = progressBar.GetComponent<Renderer>().material;
    }

    private void Update()
    {
        // The camera sits 2 up and 2 behind the player, looking at a point 2 ahead.
        followCamera.transform.position = transform.position + transform.up * 2f + transform.forward * -2f;
        followCamera.transform.LookAt(transform.position + transform.forward * 2);

        if (isActive) {
            if (firing) {
                Fire();
                // Energy grows by a fixed amount per frame while firing, so it fills in 125
                // frames; it drains at 0.08 per second, so a full bar empties in 12.5 seconds.
                energyBar += 0.008f;
            } else {
                energyBar -= 0.08f * Time.deltaTime;
            }
        }

        // While the bar stays at 1 this runs every frame. energyFull stays set even as the bar
        // drains, until FireThunder or Reset clears it.
        if (energyBar >= 1) {
            UIManager.instance.FloatThunder();
            energyFull = true;
        }

        energyBar = Mathf.Clamp(energyBar, 0, 1);
        RefreshEnergyBar();
    }

    private void Fire() {
        // With fireBreak at 0.1 there are at most about ten bullets a second; Reset sets
        // lastFireTime to -1 so the first shot is never blocked.
        if (isActive && Time.time - lastFireTime > fireBreak) {
            lastFireTime = Time.time;
            GameObject bulletGO = Instantiate(bullet, transform.position, Quaternion.identity);
            Bullet bulletScript = bulletGO.GetComponent<Bullet>();
            bulletScript.fireDirection = transform.forward;
            bulletScript.player = this;
            bulletScript.isShooting = true;
        }
    }

    public void Pause() {
        isActive = false;
    }

    public void Resume() {
        isActive = true;
    }

    public bool IsActive() {
        return isActive;
    }

    public void StandAt(Vector3 position, Vector3 target) {
        transform.position = position;
        // Flattening the target keeps the player upright, so it turns only around the vertical
        // axis.
        target.y = position.y;
        transform.LookAt(target);
    }

    /// <summary>
    /// Runs in two 30-frame phases: first it slides at the current height to the middle point, then
    /// it slides to position while turning to face target. target is levelled to the current
    /// height.
    /// </summary>
    public IEnumerator MoveTo(Vector3 middlePoint, Vector3 position, Vector3 target) {
        middlePoint.y = transform.position.y;
        target.y = middlePoint.y;
        int moveFrame = 30;
        Vector3 startP = transform.position, endP = middlePoint;

        for (int i = 1; i <= moveFrame; i++) {
            transform.position = Vector3.Lerp(startP, endP, i * 1f / moveFrame);
            yield return null;
        }

        startP = transform.position;
        endP = position;
        Quaternion startQ = transform.rotation;
        Quaternion endQ = Quaternion.LookRotation(target - position, Vector3.up);

        for (int i = 1; i <= moveFrame; i++) {
            float rate = i * 1f / moveFrame;
            transform.position = Vector3.Lerp(startP, endP, rate);
            transform.rotation = Quaternion.Lerp(startQ, endQ, rate);
            yield return null;
        }
        // Waits one more frame before the caller continues.
        yield return 0;
    }

    public void Reset() {
        lastFireTime = -1;
        energyBar = 0;
        energyFull = false;
    }

    public void PlayDeadAnim() {

    }

    public void StartFire() {
        firing = true;
        // Fires at once on press instead of waiting for the next Update.
        Fire();
    }

    public void StopFire() {
        firing = false;
    }

    public void FireThunder() {
        if (isActive) {
            GameObject thunderGO = Instantiate(thunder, transform.position, Quaternion.identity);
            Thunder script = thunderGO.GetComponent<Thunder>();
            script.fireDirection = transform.forward;
            energyBar = 0;
            energyFull = false;
        }
    }

    /// <summary>
    /// Update clamps the value into the range 0 to 1 on its next run.
    /// </summary>
    public void SetEnergyBar(float _rate) {
        energyBar = _rate;
    }

    private void RefreshEnergyBar() {
        // The cutoff drops as energy rises. Once energyFull is set, the cutoff is held at its
        // minimum whatever the bar later drains to.
        float cutoff = energyFull ? 0.0001f : Mathf.Clamp(1f - energyBar, 0.0001f, 1);
        progressMaterial.SetFloat("_Cutoff", cutoff);
    }
}
