/*
 * Drives a 2D enemy that turns toward the player and applies force while it can see them, while
 * its cooldown is positive, or while they are within 3 units. It picks attacks at random from
 * attacks: projectiles when more than 2 units away, melee when closer. Spotting the player sets
 * cooldown to 500. Update then counts it down one per frame, and counts a negative value up toward
 * zero while the enemy is idle. Start registers the enemy in GameManager.control.enemies. Save
 * appends an EnemyData snapshot for EnvironmentLoader. Damage lowers health and updates the
 * HealthBar, and it calls Die, which disables colliders and removes this component.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


[ RequireComponent( typeof( HealthBar ) ) ]
[ RequireComponent( typeof(AudioSource ) ) ]
[ RequireComponent( typeof(Rigidbody2D ) ) ]
[ RequireComponent( typeof(Animator ) ) ]
public class Enemy : MonoBehaviour
{
    public enum AttackType
    {
        Projectile,
        Melee,
    }

    private Animator anim;
    public int health = 50;
    public float detectionRange;
    public LayerMask layerMask;
    public LayerMask coverMask;
    public Vector2 speed = new Vector2(5, 0);
    public int damage;
    

    /// <summary>
    /// A Time.time timestamp; no new attack starts before it.
    /// </summary>
    float attackDelay;
    public float attackDelayAmount;

    public Vector3 raycastOffset = new Vector3(0, 2f, 0);

    /// <summary>
    /// Index into GameManager.control.enemyPrefabs that EnvironmentLoader uses to respawn this
    /// enemy.
    /// </summary>
    public int id;

    public Transform shot;
    public List<EnemyAttack> attacks;
    public GameObject bulletPrefab;

    AudioSource audioSource;
    public AudioClip deathSound;
    public AudioClip hurtSound;

    Rigidbody2D rb;

    bool dead;

    /// <summary>
    /// The same EnemyData instance is refilled on every Save.
    /// </summary>
    EnemyData data = new EnemyData();
    Vector3 direction;
    public int cooldown;
    public float FOV = 45f;

    private void Start()
    {
        // The initial facing comes from the sign of the x scale: -1 faces left.
        direction = Vector2.right * transform.localScale.x;
        GameManager.control.enemies.Add(this);
        audioSource = GetComponent<AudioSource>();
        rb = GetComponent<Rigidbody2D>();
        anim = GetComponent<Animator>();
        anim.SetFloat("Speed", Mathf.Abs(rb.velocity.x));
    }

    public void Save()
    {
        data.posX = transform.position.x;
        data.posY = transform.position.y;
        data.posZ = transform.position.z;
        data.rotX = transform.rotation.x;
        data.rotY = transform.rotation.y;
        data.rotZ = transform.rotation.z;
        data.rotW = transform.rotation.w;
        data.health = health;
        data.id = id;
        // Only direction.x is kept; EnvironmentLoader turns dirX back into the x scale.
        data.dirX = direction.x;

        GameManager.control.lists.enemies.Add(data);
    }

    private void Update()
    {
        if (health > 0 && cooldown >= 0)
        {
            if (CanSeePlayer() || cooldown > 0 || Vector2.Distance(transform.position, GameManager.control.player.transform.position) < 3)
            {
                if (GameManager.control.player.transform.position.x > transform.position.x)
                {
                    direction = Vector2.right;
                    transform.localScale = new Vector3(1, 1, 1);
                }
                else
                {
                    direction = Vector2.left;
                    transform.localScale = new Vector3(-1, 1, 1);
                }

                Vector2 force = rb.velocity;

                if (Vector2.Distance(transform.position, GameManager.control.player.transform.position) > 2)
                {
                    // From range, an attack is tried only 3 s after attackDelay. Only a projectile
                    // pick fires; a melee pick leaves attackDelay unchanged, so the next frame
                    // draws again.
                    if (attackDelay + 3 < Time.time)
                    {
                        EnemyAttack attack = attacks[Random.Range(0, attacks.Count)];
                        if (attack.type == AttackType.Projectile)
                        {
                            StartCoroutine(Attack(attack));
                            attackDelay = Time.time + attack.delayAmount;
                        }
                        
                    }

                    force.x = transform.localScale.x * -speed.x + Vector2.Distance(transform.position, GameManager.control.player.transform.position);
                    force.y = transform.localScale.y * -speed.y + Vector2.Distance(transform.position, GameManager.control.player.transform.position);
                }
                else
                {
                    if (attackDelay < Time.time)
                    {
                        EnemyAttack attack = attacks[Random.Range(0, attacks.Count)];
                        // This draws again until a melee entry comes up, so attacks must hold at
                        // least one melee attack.
                        while (attack.type != AttackType.Melee)
                        {
                            attack = attacks[Random.Range(0, attacks.Count)];
                        }
                        StartCoroutine(Attack(attack));
                        attackDelay = Time.time + attack.delayAmount;
                    }
                }
                anim.SetFloat("Speed", Mathf.Abs(rb.velocity.x));
                rb.AddForce(-force);
            }

            if (cooldown > 0)
            {
                // One decrement per frame, so the 500 set on sight lasts 500 frames.
                cooldown--;
            }
        }
        else
        {
            if (health > 0)
            {
                cooldown++;
            }
        }
    }

    /// <summary>
    /// All work happens at once; the coroutine then yields a single zero-second wait.
    /// </summary>
    IEnumerator Attack(EnemyAttack attack)
    {
        Debug.Log("Enemy Attack");
        if (attack.type == AttackType.Melee)
        {
            anim.SetTrigger("Attack");
            // The melee ray reaches 2.5 units ahead from raycastOffset and hits the first collider
            // on layerMask.
            RaycastHit2D hit = Physics2D.Raycast(transform.position + raycastOffset, direction, 2.5f, layerMask);

            if (hit.collider != null)
            {
                Debug.DrawLine(transform.position + raycastOffset, hit.point, Color.green, attack.delayAmount);
                // StartCoroutine runs this synchronously before Update sets the new attackDelay,
                // so the old, already passed timestamp lets this check succeed.
                if (hit.collider.tag == "Player" && attackDelay < Time.time)
                {
                    Debug.Log("Somthing has hit the player!");
                    hit.collider.GetComponent<Player2D>().Damage(damage);
                }
            }
            else
            {
                Debug.DrawRay(transform.position + raycastOffset, direction, Color.red, attack.delayAmount);
            }
        }
        else if (attack.type == AttackType.Projectile)
        {
            anim.SetTrigger("Launch");
            GameObject bullet = Instantiate(bulletPrefab, shot.position, Quaternion.identity);

            Vector3 difference = GameManager.control.player.transform.position - shot.transform.position;
            // The angle toward the player is converted to degrees. The bullet is rotated so its
            // local x points at the player, and AddRelativeForce along local x launches it with an
            // impulse of attack.speed.
            float rotZ = Mathf.Atan2(difference.y, difference.x);
            float rot = Mathf.Rad2Deg * rotZ;

            bullet.transform.rotation = Quaternion.Euler(0, 0, rot);
            bullet.GetComponent<Rigidbody2D>().AddRelativeForce(new Vector2(attack.speed, 0), ForceMode2D.Impulse);
            // Bullet damage is the enemy's damage times the attack's multiplier, e.g. 10 × 2 = 20.
            bullet.GetComponent<EnemyBullet>().damage = damage * attack.damage;
        }
        yield return new WaitForSeconds(0);
    }

    public void Damage(int damageAmount)
    {
        PlaySound(hurtSound);
        anim.SetTrigger("Damage");
        health -= damageAmount;
        if (health <= 0)
        {
            // dead keeps Die from running twice when further hits land after death.
            if (!dead)
            {
                GetComponent<HealthBar>().healthDisplay = 0;
                Die();
            }
        }
        else
        {
            // The same 0.01 scale as Destroyable, so the default health of 50 fills half the bar.
            GetComponent<HealthBar>().healthDisplay = health * 0.01f;
        }
    }

    void Die()
    {
        dead = true;
        PlaySound(deathSound);
        anim.SetTrigger("Die");
        foreach (Collider2D collider in GetComponents<Collider2D>())
        {
            collider.enabled = false;
        }
        // The object needs at least one child; colliders on the first child are disabled too.
        foreach (Collider2D collider in transform.GetChild(0).GetComponents<Collider2D>())
        {
            collider.enabled = false;
        }
        // Only this component is removed; the GameObject stays with its animator, which is playing
        // "Die".
        Destroy(this);
    }

    bool CanSeePlayer()
    {
        // The aim point is the player's position raised 2 units, measured from raycastOffset.
        Vector3 targetDir = ((GameManager.control.player.transform.position + new Vector3(0, 2)) - (transform.position + raycastOffset));

        // The player must lie within half the FOV of the facing: 45 allows 22.5° either side.
        if (Vector3.Angle(targetDir, direction) <= FOV * 0.5f)
        {
            // The ray uses coverMask, so the player counts as seen only if they are the first
            // thing hit within detectionRange.
            RaycastHit2D hit = Physics2D.Raycast(transform.position + raycastOffset, targetDir, detectionRange, coverMask);

            if (hit.collider != null)
            {
                Debug.DrawLine(transform.position + raycastOffset, hit.point, Color.green);
                if (hit.transform.CompareTag("Player"))
                {
                    cooldown = 500;
                    return true;
                }
            }
            else
            {
                Debug.DrawRay(transform.position + raycastOffset, targetDir, Color.red);
            }
        }
        return false;
    }

    public void PlaySound(AudioClip sound)
    {
        // The pitch is randomised between 0.8 and 1.2 on each play.
        audioSource.pitch = Random.Range(0.8f, 1.2f);
        audioSource.clip = sound;
        audioSource.Play();
    }
}

/// <summary>
/// One entry of an enemy's attack list: delayAmount sets seconds until the next attack, damage
/// multiplies Enemy.damage for projectiles, and speed is the bullet impulse.
/// </summary>
[System.Serializable]
public class EnemyAttack
{
    public string name = "Attack";
    public Enemy.AttackType type;
    public float delayAmount;
    public int damage;
    public float spread;
    public float speed;
    public int id;
}
