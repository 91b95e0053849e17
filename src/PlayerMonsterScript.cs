/*
 * Adds the monster player's behaviour on top of PlayerScript, and only for the local player. On
 * start it refreshes the monster text. Each frame it applies gravity, refreshes the pulse every 10
 * seconds through the free-look camera, and picks the next attack clip on Fire1 before the base
 * update runs. Reviving triggers berserk.
 */
using UnityEngine;

public class PlayerMonsterScript : PlayerScript
{
    public float CorruptedDamage = 15f;
    float pulseTimer = 10f;
    int attackAnim;

    public override void Start()
    {
        base.Start();
        if (isLocalPlayer)
        {
            GameCanvasScript._instance.UpdateMonsterText();
        }
    }

    public override void Update()
    {
        if (isLocalPlayer)
        {
            ProceedGravity();
            pulseTimer -= Time.deltaTime;
            if (pulseTimer <= 0)
            {
                pulseTimer = 10f;
                GameCanvasScript._instance.MonsterPlayerPulseRefresh(freelookscr.GetComponent<Camera>());
            }
            // The three attack clips take turns, as a bot's do; each strikes through its event (SendAttackScreech).
            if (Input.GetButtonDown("Fire1") && !PauseScript._isPaused && !KnockedOut && lockStates <= 0)
            {
                // Gives 1, 2, 3, 1 in turn: from 0 it gives 1, and from 3 it gives 3 % 3 + 1 = 1.
                attackAnim = attackAnim % 3 + 1;
                playerANIM.SetInteger("TypeOfAttack", attackAnim);
            }
        }
        base.Update();
    }

    public override void ApplyHealthChange(float change)
    {
        base.ApplyHealthChange(change);
        // Runs after the base change has been applied. A non-positive change knocks a standing
        // player out, and a further one while knocked out destroys the player; DeathBooleanOnce
        // keeps that destroy from happening twice.
        if (isLocalPlayer && change <= 0 && !DeathBooleanOnce)
        {
            if (!KnockedOut)
            {
                KnockOutPlayer();
            }
            else
            {
                DeathBooleanOnce = true;
                pl_destroy();
            }
        }
    }

    public override void RevivePlayer()
    {
        base.RevivePlayer();
        if (isLocalPlayer)
        {
            GameCanvasScript._instance.MonsterPlayerTriggerBerserk();
        }
    }
}
