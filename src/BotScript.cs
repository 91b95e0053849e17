/*
 * Runs a networked monster bot whose logic runs on the server. A coroutine ticks once a second to
 * find targets by sight, wander between spawn points and start attacks, while Update drives the
 * NavMeshAgent, stamina, stun, screams and revival. Health is a synced value whose change hook
 * plays hit feedback on every peer and, on the server, handles retargeting, knockout and standing
 * back up. Clients turn the nav agent off and only turn the bones toward the target. The name and
 * health sync through dirty bits 1 and 2 in OnSerialize and OnDeserialize.
 */
using UnityEngine.AI;
using UnityEngine;
using System.Collections;
using Mirror;
using System.Runtime.InteropServices;

public class BotScript : NetworkBehaviour
{
    /// <summary>
    /// When true on the server, Start launches the attack coroutine; it also picks which hit-sound
    /// set the health hook plays.
    /// </summary>
    public bool Corrupted = true;

    int AttackAnim = 0;
    float CorruptedScreechTimer = 0;

    [SerializeField]
    float CorruptedScreechInterval = 6;

    [SerializeField]
    float corruptedDamage = 15;

    [SerializeField]
    float maxSpeed = 5;
    [SerializeField]
    float idleSpeed = 2;

    [SerializeField]
    float _currentSpeed = 5;

    [SyncVar]
    public string OperativeName = "Tom";

    //bot values
    
    float reviveTime;
    float reviveTimer;
    /// <summary>
    /// Attacks start only above 20. Each attack costs 5 to 19, and Update regains 6 per second up
    /// to 100.
    /// </summary>
    float StaminaLeft = 100;

    NavMeshAgent navAgent;
    Animator charAnim;
    /// <summary>
    /// The first scream comes after 45 s of not being knocked down; later gaps are 20 to 124 s.
    /// </summary>
    float ScreamTimer = 45;

    PlayerScript target;

    [SerializeField]
    AudioSource screamSource;

    [SerializeField]
    AudioClip[] screams;

    [SyncVar(hook = nameof(OnBotHealthChange))]
    public float BotHealth;

    /// <summary>
    /// Pitch toward the target, folded into -90..90 degrees, which LateUpdate spreads over
    /// SyncBones.
    /// </summary>
    float SyncYRotation;
    [SerializeField]
    ParticleSystem bloodParticles;

    [SerializeField]
    Transform[] SyncBones;

    bool KnockedDown = false;

    /// <summary>
    /// Seconds of stun left. While it is above 0 the coroutine idles, and damage does not pick a
    /// new target.
    /// </summary>
    public float StunTimer;

    /// <summary>
    /// Linear scan that skips Corrupted players. A strict comparison keeps the first of two equally
    /// near players, and the result is null when no player qualifies.
    /// </summary>
    PlayerScript FindClosestPlayer()
    {
        PlayerScript closest = null;
        float distance = Mathf.Infinity;
        foreach (PlayerScript player in FindObjectsOfType<PlayerScript>())
        {
            if (Vector3.Distance(player.transform.position, transform.position) < distance && !player.Corrupted)
            {
                distance = Vector3.Distance(player.transform.position, transform.position);
                closest = player;
            }
        }
        return closest;
    }

    /// <summary>
    /// Every layer except 14, so the bot's own rays ignore that layer.
    /// </summary>
    int monsterLayerMask = ~(1 << 14);

    Vector3 AimVector;
    Vector3 AimVectorVelocity;
    float currentYRotation;

    Vector3 hurtSwayVector;
    Vector3 hurtSwayVectorVelocity;

    /// <summary>
    /// Runs before the stored field changes, so BotHealth still holds the old value. For example,
    /// going from 100 to 70 gives healthlost 30, and each sway axis gets a random offset in
    /// -15..15.
    /// </summary>
    void OnBotHealthChange(float newHealth)
    {
        if (!isServer)
        {
            NetworkBotHealth = newHealth;
        }
        //Hurt
        float healthlost = BotHealth - newHealth;

        //Sounds
        if (Corrupted)
        {
            // Integer Random.Range picks suffix 1 to 3 here and 1 to 2 for the other set.
            CustomAudioSourceScript.PlayClipAtPoint((AudioClip)Resources.Load("PlayerSounds/playerhit" + Random.Range(1, 4)), transform.position, 0.6f);
        }
        else
        {
            CustomAudioSourceScript.PlayClipAtPoint((AudioClip)Resources.Load("PlayerSounds/monsterhit" + Random.Range(1, 3)), transform.position, 0.7f);
        }

        //Particles
        bloodParticles.Play();
        Destroy(Instantiate((GameObject)Resources.Load("BloodProjector"), transform.position, Quaternion.Euler(Random.Range(0, 360), Random.Range(0, 360), Random.Range(0, 360))), 10);


        //Shake
        hurtSwayVector += new Vector3(Random.Range(-healthlost / 2, healthlost / 2), Random.Range(-healthlost / 2, healthlost / 2), Random.Range(-healthlost / 2, healthlost / 2));
        if (isServer) {
            // Only real damage retargets, and only when the bot is not stunned; a heal or revive
            // leaves the target as it was.
            if (healthlost > 0 && StunTimer <= 0)
                target = FindClosestPlayer();
            // Knockout clears the target, stops the agent in place and waits a random 75 to 179 s
            // before revival.
            if (newHealth <= 0)
            {
                reviveTimer = 0;
                reviveTime = Random.Range(75, 180);
                KnockedDown = true;
                target = null;
                navAgent.destination = transform.position;
                charAnim.SetBool("knockedOut", true);
            }
            else if (KnockedDown)
            {
                KnockedDown = false;
                charAnim.SetBool("knockedOut", false);
            }
        }
    }

    /// <summary>
    /// Server only. A ray of up to 3 units toward the smoothed aim point damages a door or a
    /// player. If no player was hit that way, every player within 2 units takes damage. With
    /// corruptedDamage 15 and a multiplier of 1, a player takes 12.5 to 21.5.
    /// </summary>
    public void MonsterAttack()
    {
        if (!isServer) return;
        
        RaycastHit hit;

        bool DidHit = false;

        if (Physics.Raycast(transform.position,AimVector-transform.position, out hit, 3))
        {
            if (hit.collider.GetComponentInParent<DoorScript>())
            {
                // For example, corruptedDamage 15 and a multiplier of 2 deal 50 to the door.
                hit.collider.GetComponentInParent<DoorScript>().HurtDoor((corruptedDamage * 2) + NetworkedGameManagerScript._instance.CorruptionMultiplier*10);
            }

            if (hit.collider.GetComponent<PlayerScript>())
            {
                DidHit = true;
                float damage = Random.Range(corruptedDamage * 0.7f, corruptedDamage * 1.3f) + NetworkedGameManagerScript._instance.CorruptionMultiplier * 2;
                PlayerScript player = hit.collider.GetComponent<PlayerScript>();
                player.NetworkPlayerHealth = player.PlayerHealth - damage;
            }
        }

        if (!DidHit)
        {
            foreach (Collider nearbyCollider in Physics.OverlapSphere(transform.position, 2f))
            {
                if (nearbyCollider.GetComponent<PlayerScript>())
                {
                    float damage = Random.Range(corruptedDamage * 0.7f, corruptedDamage * 1.3f) + NetworkedGameManagerScript._instance.CorruptionMultiplier * 2;
                    PlayerScript player = nearbyCollider.GetComponent<PlayerScript>();
                    player.NetworkPlayerHealth = player.PlayerHealth - damage;
                }
            }
        }
    }

    /// <summary>
    /// Runs on every peer, so the Hardcore target and the opening scream happen locally. Only the
    /// server sets health, which is the base value plus 25 per player (75 more with three players),
    /// and the name.
    /// </summary>
    private void Start()
    {
        //bot starts
        AimVector.y = transform.localRotation.eulerAngles.y;
        navAgent = GetComponent<NavMeshAgent>();
        charAnim = GetComponent<NetworkAnimator>().animator;
        if (NetworkedGameManagerScript._instance.currentGameMode == NetworkedGameManagerScript.GameMode.Hardcore)
        {
            target = FindClosestPlayer();
        }
        if (NetworkedGameManagerScript._instance.DocumentsCollected >= 6 || NetworkedGameManagerScript._instance.currentGameMode == NetworkedGameManagerScript.GameMode.Hardcore)
        {
            screamSource.PlayOneShot(screams[Random.Range(0, screams.Length)]);
        }

        if (isServer)
        {
            if (Corrupted)
            {
                StartCoroutine(MonsterAttackCoroutine());
            }
            if (NetworkedGameManagerScript._instance.gamemod == NetworkedGameManagerScript.GameModificator.GodModeMonsters)
            {
                NetworkBotHealth = 999999f;
            }
            else
            { 
                NetworkBotHealth = BotHealth + 25 * FindObjectsOfType<PlayerScript>().Length;
            }
            NetworkOperativeName = LobbyPlayerScript.GetRandomName(false);
        }
        else navAgent.enabled = false;
    }

    
    [ClientRpc]
    void RpcMonsterScream()
    {
        screamSource.PlayOneShot(screams[Random.Range(0, screams.Length)]);
    }

    void MonsterStartAttack()
    {
        // Mathf.Repeat cycles AttackAnim through 0, 1 and 2, so the animator gets attack types 1,
        // 2 and 3 in turn.
        AttackAnim = (int)Mathf.Repeat(AttackAnim + 1, 3);
        charAnim.SetInteger("TypeOfAttack", AttackAnim + 1);
        StaminaLeft -= Random.Range(5,20);
    }

    public void StunBot()
    {
        StunTimer = 10;
        target = null;
        navAgent.SetDestination(transform.position);
    }

    /// <summary>
    /// Ticks once a second. Starting an attack adds a further 1.5 s wait so the animation can play
    /// before the next check.
    /// </summary>
    IEnumerator MonsterAttackCoroutine()
    {
        while (true)
        {
            if (KnockedDown || StunTimer > 0)
            {
                yield return new WaitForSeconds(1);
                continue;

            }

            if (target != null)
            {
                if (target.PlayerHealth > 0)
                {

                    if (StaminaLeft > 20)
                    {
                        RaycastHit hit;
                        
                        // Close range is under 1.5 units plus a chest-height ray that hits
                        // anything off layer 14. Otherwise, a 2-unit forward hit, such as a door
                        // in the way, also starts an attack.
                        if (Vector3.Distance(transform.position, target.transform.position) < 1.5f && Physics.Raycast(transform.position + Vector3.up*1.5f, target.transform.position - transform.position, out hit, 1.5f, monsterLayerMask))
                        {
                            MonsterStartAttack();
                            yield return new WaitForSeconds(1.5f);
                        }
                        else
                        if (Physics.Raycast(transform.position, transform.forward, out hit, 2, monsterLayerMask))
                        {
                            MonsterStartAttack();
                            yield return new WaitForSeconds(1.5f);
                        }
                    }
                    // Outside Hardcore, a target more than 40 units away is dropped; in Hardcore
                    // the chase continues.
                    if (NetworkedGameManagerScript._instance.currentGameMode != NetworkedGameManagerScript.GameMode.Hardcore)
                    if (target != null && Vector3.Distance(transform.position, target.transform.position) > 40)
                    {
                        target = null;
                    }
                }
                else
                    target = null;

                if (CorruptedScreechTimer > 0)
                {
                    CorruptedScreechTimer -= Time.deltaTime;
                }
            }
            else
            {
                // A nearly stopped agent with no target picks a random spawn point to wander to.
                if (navAgent.desiredVelocity.magnitude < 0.2f)
                {
                    GameObject[] spawnPoints = GameObject.FindGameObjectsWithTag("InGameSpawn");
                    if (spawnPoints.Length != 0)
                    {
                        GameObject chosenPos = spawnPoints[Random.Range(0, spawnPoints.Length)];
                        navAgent.SetDestination(chosenPos.transform.position);
                    }
                }
                // A player is seen when within 90 degrees of forward and when the first thing the
                // linecast hits is that player. The first qualifying player found is chosen.
                foreach (PlayerScript player in FindObjectsOfType<PlayerScript>())
                {
                    RaycastHit hit;
                    if (Vector3.Angle(transform.forward, player.transform.position - transform.position) < 90)
                    {
                        if (Physics.Linecast(transform.position + Vector3.up * 0.6f, player.transform.position, out hit, monsterLayerMask))
                        {
                            if (hit.collider.GetComponent<PlayerScript>() == player)
                            {
                                if (!player.Corrupted && player.PlayerHealth > 0)
                                {
                                    target = player;
                                    screamSource.PlayOneShot(screams[Random.Range(0, screams.Length)]);
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            yield return new WaitForSeconds(1);
        }
    }
        


    // Update is called once per frame
    void Update()
    {
        if (isServer)
        {
            if (target != null)
                navAgent.destination = target.transform.position;
            charAnim.SetFloat("PlayerSpeed", navAgent.velocity.magnitude / maxSpeed);
            if (StaminaLeft < 100)
            {
                StaminaLeft += Time.deltaTime * 6;
            }
            if (StunTimer > 0)
            {
                StunTimer -= Time.deltaTime;
            }

            // Chases at maxSpeed and wanders at idleSpeed.
            _currentSpeed = target != null ? maxSpeed : idleSpeed;
            navAgent.speed = _currentSpeed;

            // Countdown pauses while knocked down, so a downed bot never screams.
            if (ScreamTimer <= 0)
            {
                ScreamTimer = Random.Range(20, 125);
                CallRpcMonsterScream();
            }
            else if (!KnockedDown)
            {
                ScreamTimer -= Time.deltaTime;
                
            }

            if (KnockedDown)
            {
                if (reviveTimer < reviveTime)
                {
                    reviveTimer += Time.deltaTime;
                }
                else
                {
                    // Revives through the health setter, so the hook clears KnockedDown; with two
                    // players health becomes 75.
                    NetworkBotHealth = 25 + 25 * FindObjectsOfType<PlayerScript>().Length;
                }
            }
        }

        // Runs on every peer so hit sway fades out locally.
        hurtSwayVector = Vector3.SmoothDamp(hurtSwayVector,Vector3.zero, ref hurtSwayVectorVelocity,0.18f);

        if (SyncBones.Length != 0 && target != null)
        {
            // LookAt is used only to read the pitch toward the target, and the bone's rotation is
            // then restored. A pitch of 350 becomes Repeat(440, 180) - 90 = -10, and 30 stays 30.
            Quaternion tempLocalRotation = SyncBones[0].localRotation;
            SyncBones[0].LookAt(target.transform.position);
            SyncYRotation = Mathf.Repeat(SyncBones[0].rotation.eulerAngles.x + 90, 180) - 90;
            SyncBones[0].localRotation = tempLocalRotation;
            AimVector = Vector3.SmoothDamp(AimVector, target.transform.position, ref AimVectorVelocity, 0.3f);
            // Only yaw is applied to the body; the aim point is raised to the bot's own height
            // first.
            transform.LookAt(new Vector3(AimVector.x, transform.position.y, AimVector.z));
        }
    }

    /// <summary>
    /// Runs after animation so the added rotation is not overwritten. The angle is split evenly
    /// across bones, so three bones at 30 degrees turn 10 each.
    /// </summary>
    private void LateUpdate()
    {
        if (!KnockedDown)
        {
            currentYRotation = Mathf.SmoothStep(currentYRotation, SyncYRotation, 0.4f);
            foreach (Transform bone in SyncBones)
            {
                bone.localRotation *= Quaternion.Euler(new Vector3(0, currentYRotation / SyncBones.Length, 0) + hurtSwayVector);
            }
        }
    }

    static BotScript()
    {
        // Maps the RPC name to its handler so incoming RpcMonsterScream messages reach
        // InvokeRpcRpcMonsterScream.
        RegisterRpcDelegate(typeof(BotScript), "RpcMonsterScream", InvokeRpcRpcMonsterScream);
    }

    public string NetworkOperativeName
    {
        get
        {
            return OperativeName;
        }
        [param: In]
        set
        {
            SetSyncVar(value, ref OperativeName, 1uL);
        }
    }

    /// <summary>
    /// On a host the local client gets no deserialize call, so the setter runs the hook itself; the
    /// guard stops the hook from running again if it sets health during that call.
    /// </summary>
    public float NetworkBotHealth
    {
        get
        {
            return BotHealth;
        }
        [param: In]
        set
        {
            if (NetworkServer.localClientActive && !base.syncVarHookGuard)
            {
                base.syncVarHookGuard = true;
                OnBotHealthChange(value);
                base.syncVarHookGuard = false;
            }
            SetSyncVar(value, ref BotHealth, 2uL);
        }
    }

    protected static void InvokeRpcRpcMonsterScream(NetworkBehaviour obj, NetworkReader reader)
    {
        // Only a peer with an active client may run the scream; otherwise an error is logged.
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcMonsterScream called on server.");
        }
        else
        {
            ((BotScript)obj).RpcMonsterScream();
        }
    }

    public void CallRpcMonsterScream()
    {
        // The RPC has no arguments, so an empty writer is sent.
        NetworkWriter writer = NetworkWriterPool.GetWriter();
        SendRPCInternal(typeof(BotScript), "RpcMonsterScream", writer, 0);
    }

    /// <summary>
    /// A full sync writes the name and then the health. A delta sync writes the dirty mask and then
    /// each flagged value in the same order, which OnDeserialize must read back in that order.
    /// </summary>
    public override bool OnSerialize(NetworkWriter writer, bool forceAll)
    {
        bool result = base.OnSerialize(writer, forceAll);
        if (forceAll)
        {
            writer.Write(OperativeName);
            writer.Write(BotHealth);
            return true;
        }
        writer.WritePackedUInt64(base.syncVarDirtyBits);
        if ((base.syncVarDirtyBits & 1L) != 0L)
        {
            writer.Write(OperativeName);
            result = true;
        }
        if ((base.syncVarDirtyBits & 2L) != 0L)
        {
            writer.Write(BotHealth);
            result = true;
        }
        return result;
    }

    public override void OnDeserialize(NetworkReader reader, bool initialState)
    {
        base.OnDeserialize(reader, initialState);
        if (initialState)
        {
            string networkOperativeName = reader.ReadString();
            NetworkOperativeName = networkOperativeName;
            float networkBotHealth = reader.ReadSingle();
            // The hook runs before the assignment so healthlost compares the old and new health.
            OnBotHealthChange(networkBotHealth);
            NetworkBotHealth = networkBotHealth;
            return;
        }
        long num = (long)reader.ReadPackedUInt64();
        if ((num & 1L) != 0L)
        {
            string networkOperativeName2 = reader.ReadString();
            NetworkOperativeName = networkOperativeName2;
        }
        if ((num & 2L) != 0L)
        {
            float networkBotHealth2 = reader.ReadSingle();
            OnBotHealthChange(networkBotHealth2);
            NetworkBotHealth = networkBotHealth2;
        }
    }
}
