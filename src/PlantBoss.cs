/*
 * Turret trap that keeps its forward pointed away from the player. While the player is more than
 * 20 units away, it fires a 100-round magazine one shot every fireDelay seconds, then reloads
 * after reloadDelay. Each Activate call shortens both delays.
 */
using UnityEngine;

public class PlantBoss : Trap {
    public BossBullet bossBulletPrefab;
    public Transform debugTargetObj;
    
    private int maxAmmo = 100;
    private float reloadDelay = 3f;
    private float fireDelay = 0.05f;

    private Transform target;
    private int ammo;
    /// <summary>
    /// Both start at zero, as does ammo, so the first frames run the reload timer below zero before
    /// any shot.
    /// </summary>
    private float reloadTimer, fireTimer;
     
    #region MonoBehaviours
    
    void Start () {
        target = Player.instance.transform;
    }

    void Update () {
        transform.forward = transform.position - target.position;
        
        if (ammo > 0) {
            if (fireTimer < 0) {
                if (Vector3.Distance(transform.position, target.position) > 20f) {
                    Shoot();
                }
            }
            else {
                fireTimer -= Time.deltaTime;
            }
        }
        else {
            if (reloadTimer < 0) {
                ammo = maxAmmo;
                reloadTimer = reloadDelay;
            }
            else {
                reloadTimer -= Time.deltaTime;
            }
        }
    }

    #endregion

    #region Voids

    void Shoot() {
        ammo -= 1;
        fireTimer = fireDelay;
        BossBullet bullet = Instantiate(bossBulletPrefab, transform.position, transform.rotation) as BossBullet;
        // The aim point leads the player along their forward by adjustedSpeed times distance times
        // deltaTime times 0.1; the debug object is moved to the same point.
        bullet.Init(gameObject, target.position, target.position + (target.forward * Player.instance.adjustedSpeed * Vector3.Distance(transform.position, target.position) * Time.deltaTime) * 0.1f);
        debugTargetObj.position = target.position + (target.forward*Player.instance.adjustedSpeed * Vector3.Distance(transform.position, target.position) * Time.deltaTime) * 0.1f;
    }

    public override void Activate() {
        AdvanceDifficulty();
    }

    void AdvanceDifficulty() {
        // One call takes 3 and 0.05 seconds to 2.7 and 0.035.
        reloadDelay *= 0.9f;
        fireDelay *= 0.7f;
    }

    #endregion
}
