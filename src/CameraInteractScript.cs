/*
 * Runs on a player's camera and casts a short ray forward every frame, then acts on what it hits
 * according to whether the owning player is corrupted. It updates a crosshair label and turns
 * GiveAmmo or Interact presses into server command requests on the parent PlayerScript or
 * PlayerHumanScript. MonsterAttack and PlayerShot do their own raycasts and send damage through
 * HarmPlayer. The last hit is kept in _hit. GiveAmmunitionToThePlayer and the UI callbacks
 * (ElevatorButtonPressed, EmergencyElevatorButtonPressed, DoorPasscodeEntered) read that stored
 * hit rather than casting again, so they act on whatever the last raycast here found.
 */
using UnityEngine;

using Mirror;

using System;
using UnityEngine.UI;


using static GameCanvasScript;



public class CameraInteractScript : MonoBehaviour

{
    /// <summary>
    /// ~(1 &lt;&lt; 10) sets every bit except bit 10, so raycasts using this mask hit every layer
    /// but layer 10.
    /// </summary>
    private int OwnPlayerMask = ~(1 << 10);
    /// <summary>
    /// The two shifted values share no bits, so adding them equals OR-ing them; shots therefore
    /// ignore both layer 10 and layer 17.
    /// </summary>
    private int OwnPlayerShootMask = ~((1 << 10) + (1 << 17));

    /// <summary>
    /// Shared between Update, screenCenter_getPlayerNetId and the callbacks. While Update skips its
    /// raycast (paused or locked), this keeps the last result the callbacks read.
    /// </summary>
    private RaycastHit _hit;



    // Update is called once per frame

	void Update()

	{
        // The && short-circuits, so the raycast and the _hit update happen only when not paused
        // and lockStates <= 0. The ray starts 0.2 units ahead of the camera and reaches 4 units;
        // on a miss or a skipped cast the label is cleared at the outer else.
        if (!PauseScript._isPaused && GetComponentInParent<PlayerScript>().lockStates <= 0 && Physics.Raycast(transform.position + transform.forward * 0.2f, transform.forward, out _hit, 4, OwnPlayerMask))
        {
            // Non-corrupted players get the player, bot and interactable handling; corrupted
            // players only see door health and can use stairwell teleports.
            if (!GetComponentInParent<PlayerScript>().Corrupted)
            {
                if (_hit.collider.tag == "Player")
                {

                    // WorldToScreenPoint gives pixel coordinates 0.9 units above the target's
                    // transform origin, so the label follows the target and is assigned to the
                    // world position rather than localPosition.
                    var screenPos = GetComponent<Camera>().WorldToScreenPoint(_hit.collider.transform.position + new Vector3(0, 0.9f));
                    GameCanvasScript._instance.OtherPlayerCrosshair.rectTransform.position = screenPos;


                    // The inequality keeps the player from naming or supplying ammo to their own
                    // PlayerScript.
                    if (_hit.collider.GetComponent<PlayerScript>() && _hit.collider.GetComponent<PlayerScript>() != GetComponentInParent<PlayerScript>())
                    {
                        GameCanvasScript._instance.OtherPlayerCrosshair.text = _hit.collider.GetComponent<PlayerScript>().OperativeName;

                        // Fires only on the press frame, only for a non-corrupted target, and only
                        // when CheckTransferAmmo allows a transfer.
                        if(Input.GetButtonDown("GiveAmmo") && !_hit.collider.GetComponent<PlayerScript>().Corrupted)
                        {
                            if(GetComponentInChildren<WeaponManager>().CheckTransferAmmo()){
                                GiveAmmunitionToThePlayer(_hit.collider.GetComponent<NetworkIdentity>().netId);
                            }
                            
                        }
                    }

                    // Bots share the Player tag path but get only their name shown, never an ammo
                    // transfer.
                    if(_hit.collider.GetComponent<BotScript>())
                    {
                        GameCanvasScript._instance.OtherPlayerCrosshair.text = _hit.collider.GetComponent<BotScript>().OperativeName;
                    }

                }

                else if (_hit.collider.tag == "Interactable")

                {
                    // Unlike players, interactables pin the label at a fixed offset under its
                    // parent's origin.
                    GameCanvasScript._instance.OtherPlayerCrosshair.rectTransform.localPosition = new Vector3(0, -85);
                    GameCanvasScript._instance.OtherPlayerCrosshair.text = "[E]";


                    // GetButtonDown is true only on the press frame. The door, pickup,
                    // InteractScriptNet, note and elevator checks below are separate ifs, so an
                    // object carrying several of these components triggers all of them on one
                    // press.
                    if (Input.GetButtonDown("Interact"))

                    {
                        if (_hit.collider.GetComponentInParent<DoorScript>())
                        {
                            // Level 0 doors need no item, so an open request goes straight to the
                            // server.
                            if (_hit.collider.GetComponentInParent<DoorScript>().ClearanceLevel == 0)
                            {
                                GetComponentInParent<PlayerHumanScript>().CallCmdRequestDoorOpen(_hit.collider.GetComponentInParent<Mirror.NetworkIdentity>().netId);
                            }

                            else
                            {
                                // Otherwise the held weapon decides: "doorbuster" opens the
                                // hacking UI, any ammo type containing "keycard" is compared by
                                // its MaxAmmoIn, and anything else opens the passcode UI, whose
                                // answer comes back through DoorPasscodeEntered.
                                var weapon = GetComponentInChildren<WeaponManager>().getCurrentWeaponScript();

                                if (weapon.TypeOfAmmunition == "doorbuster")
                                {
                                    GameCanvasScript._instance.EnableDoorHackingUi(_hit.collider.GetComponentInParent<DoorScript>());
                                }

                                else if (weapon.TypeOfAmmunition.Contains("keycard"))
                                {
                                    // The swipe sound plays on every keycard attempt, whether or
                                    // not the door opens.
                                    GetComponentInParent<PlayerScript>().RequestSendSound(19);

                                    // Doors at level 6 or above never open by keycard. Below that,
                                    // the card's MaxAmmoIn acts as its level: a level 3 door opens
                                    // for MaxAmmoIn 4 but shows the level hint for MaxAmmoIn 2.
                                    if (_hit.collider.GetComponentInParent<DoorScript>().ClearanceLevel >= 6)
                                    {
                                        GameCanvasScript._instance.Hint(string.Format("{0}", UITextLocScript.GetLocalizationText("hints", true)[3]));
                                    }

                                    else if (_hit.collider.GetComponentInParent<DoorScript>().ClearanceLevel <= weapon.MaxAmmoIn)
                                    {
                                        GetComponentInParent<PlayerHumanScript>().CallCmdRequestDoorOpen(_hit.collider.GetComponentInParent<Mirror.NetworkIdentity>().netId);
                                    }

                                    else
                                    {
                                        // The format puts hint text 1 first, then the door's
                                        // level, then hint text 2.
                                        GameCanvasScript._instance.Hint(string.Format("{1} {0} {2}", _hit.collider.GetComponentInParent<DoorScript>().ClearanceLevel, UITextLocScript.GetLocalizationText("hints", true)[1], UITextLocScript.GetLocalizationText("hints", true)[2]));
                                    }
                                }

                                else
                                {
                                    GameCanvasScript._instance.SwitchDoorPasscodeUI(true);
                                }
                            }

                        }

                        if (_hit.collider.GetComponentInParent<PickupItemScript>())
                        {
                            var pickup = _hit.collider.GetComponentInParent<PickupItemScript>();
                            // Queried before PickUpItem runs, so it reflects the inventory as it
                            // was before this pickup.
                            bool unloadable = GetComponentInChildren<WeaponManager>().IsWeaponUnloadable(pickup.inventoryId);

                            // A false return leaves the item in place and only shows hint 3.
                            if (pickup.PickUpItem(GetComponentInParent<PlayerScript>()))
                            {
                                GetComponentInParent<PlayerScript>().RequestSendSound(UnityEngine.Random.Range(pickup.pickUpSfx_Id.x, pickup.pickUpSfx_Id.y));

                                // Unloadable pickups are unloaded on the server rather than
                                // destroyed; the local hint differs depending on whether the item
                                // still held ammo.
                                if(unloadable) {
                                    if(pickup.AmmoIn > 0) {
                                        GameCanvasScript._instance.Hint(UITextLocScript.GetLocalizationText("Notes/extrahints", true)[14]);
                                    }
                                    else {
                                        GameCanvasScript._instance.Hint(UITextLocScript.GetLocalizationText("Notes/extrahints", true)[15]);
                                    }
                                    
                                    GetComponentInParent<PlayerHumanScript>().CallCmdUnloadWeaponItem(_hit.collider.GetComponentInParent<NetworkIdentity>().netId);
                                }

                                else
                                {
                                    GetComponentInParent<PlayerHumanScript>().CallCmdDestroyPickedItem(_hit.collider.GetComponentInParent<NetworkIdentity>().netId);

                                }



                                // The inventoryId 6 hint shows once per component instance,
                                // because the flag lives only in memory.
                                if(pickup.inventoryId == 6 && !morphineFirstPickup)
                                {
                                    morphineFirstPickup = true;
                                    GameCanvasScript._instance.Hint(UITextLocScript.GetLocalizationText("Notes/extrahints", true)[5]);
                                }


                                // Runs after every successful pickup so the weapon text matches
                                // the new inventory.
                                GetComponentInChildren<WeaponManager>().SendUpdateWpnsText();
                            } else
                            {
                                GameCanvasScript._instance.Hint(UITextLocScript.GetLocalizationText("Notes/extrahints", true)[3]);
                            }
                        }

                        // Looks on the hit collider itself, not its parents as doors and pickups
                        // do. The command is sent first; the score and sound below are local only.
                        if (_hit.collider.GetComponent<InteractScriptNet>())
                        {
                            GetComponentInParent<PlayerHumanScript>().CallCmdUseInteractScript(_hit.collider.GetComponent<NetworkIdentity>().netId);
                            switch(_hit.collider.GetComponent<InteractScriptNet>().task)
                            {
                                case InteractScriptNet.InteractTask.GasolinePickup:
                                    MenuCanvasUnlockablesScript.AddScore(200);
                                    // The int overload of Random.Range excludes its maximum, so
                                    // this picks Pipe, Pipe+1 or Pipe+2.
                                    GetComponentInParent<PlayerScript>().RequestSendSound(UnityEngine.Random.Range((int)PlayerScript.Sounds.Pipe, ((int)PlayerScript.Sounds.Pipe) + 3));
                                    break;

                                case InteractScriptNet.InteractTask.GeneratorStart:
                                    MenuCanvasUnlockablesScript.AddScore(250);
                                    GetComponentInParent<PlayerScript>().RequestSendSound((int)PlayerScript.Sounds.GenAc);
                                    break;

                                case InteractScriptNet.InteractTask.DocumentPickup:
                                    MenuCanvasUnlockablesScript.AddScore(100);
                                    GetComponentInParent<PlayerScript>().RequestSendSound(UnityEngine.Random.Range((int)PlayerScript.Sounds.Powerup1, ((int)PlayerScript.Sounds.Powerup1) + 2));
                                    break;

                                case InteractScriptNet.InteractTask.ClearanceLevelAddition:
                                    MenuCanvasUnlockablesScript.AddScore(450);
                                    GetComponentInParent<PlayerScript>().RequestSendSound(UnityEngine.Random.Range((int)PlayerScript.Sounds.Pipe, ((int)PlayerScript.Sounds.Pipe) + 3));
                                    break;

                                // Elevator buttons add score without a sound; task values not
                                // listed add nothing.
                                case InteractScriptNet.InteractTask.ElevatorButton:
                                    MenuCanvasUnlockablesScript.AddScore(15);
                                    break;
                            }
                                
                        }

                        // A hint note shows the localized line at note.path, index note.id; any
                        // other note opens the documents menu.
                        if (_hit.collider.GetComponentInParent<NoteInteractableScript>())
                        {
                            var note = _hit.collider.GetComponentInParent<NoteInteractableScript>();
                            if(note.hint)
                            {
                                GameCanvasScript._instance.Hint(UITextLocScript.GetLocalizationText(note.path, true)[note.id]);
                            }
                            else
                            {
                                GameCanvasScript._instance.InfoDocumentsMenuUI(note);
                            }
                        }
                        
                        if((_hit.collider.GetComponentInParent<ElevatorButtonScript>() || _hit.collider.GetComponentInParent<ElevatorScript>()) && Input.GetButtonDown("Interact"))
                        {
                            if(_hit.collider.GetComponentInParent<ElevatorButtonScript>()) {
                                // Asks for the button's own elevator to come to the button's
                                // currentFloor, then plays the click locally at the hit point.
                                GetComponentInParent<PlayerScript>().CallCmdRequestElevator(_hit.collider.GetComponentInParent<ElevatorButtonScript>().elevator.GetComponentInParent<Mirror.NetworkIdentity>().netId, _hit.collider.GetComponentInParent<ElevatorButtonScript>().currentFloor);
                                CustomAudioSourceScript.PlayClipAtPoint((AudioClip)Resources.Load("buttanPushed"), _hit.point, 0.65f);
                            }

                            if(_hit.collider.GetComponentInParent<ElevatorScript>()) {
                                // A normal elevator opens the floor buttons UI, answered later by
                                // ElevatorButtonPressed; an emergency one sends its request at
                                // once.
                                if(!_hit.collider.GetComponentInParent<ElevatorScript>().Emergency) {
                                    GameCanvasScript._instance.SwitchElevatorButtonsUI(true);
                                }
                                else {
                                    EmergencyElevatorButtonPressed();
                                }
                            }
                            
                            
                        }
                        
                    }
                }

                else
                {
                    // Objects tagged neither Player nor Interactable clear the label.
                    GameCanvasScript._instance.OtherPlayerCrosshair.text = "";
                }
            }



            else if (GetComponentInParent<PlayerScript>().Corrupted)

            {
                if (_hit.collider.GetComponentInParent<DoorScript>())
                {
                    GameCanvasScript._instance.OtherPlayerCrosshair.rectTransform.localPosition = new Vector3(0, -85);

                    string doorHealth;
                    // An infinite DoorHealth shows as "Inf. HP"; a door at 120 shows "120HP".
                    if(_hit.collider.GetComponentInParent<DoorScript>().DoorHealth == Mathf.Infinity) {
                        doorHealth = "Inf. ";
                    } else {
                        doorHealth = _hit.collider.GetComponentInParent<DoorScript>().DoorHealth.ToString();
                    }

                    GameCanvasScript._instance.OtherPlayerCrosshair.text = string.Format("{0}HP", doorHealth);
                }

                else if (_hit.collider.GetComponent<StairwellTeleportScript>())

                {
                    GameCanvasScript._instance.OtherPlayerCrosshair.rectTransform.localPosition = new Vector3(0, -85);
                    GameCanvasScript._instance.OtherPlayerCrosshair.text = "[E]";
                    if (Input.GetButtonDown("Interact"))
                    {
                        // The teleport is invoked locally, with no server command in between.
                        _hit.collider.GetComponent<StairwellTeleportScript>().TeleportPlayerToFloor();
                    }
                }

                else
                {
                    GameCanvasScript._instance.OtherPlayerCrosshair.text = "";
                }
            }

        }

        else
        {
            GameCanvasScript._instance.OtherPlayerCrosshair.text = "";
        }
	}


	/// <summary>
	/// Monster melee reach: a 4 unit ray from the camera position itself, without the 0.2 offset
	/// Update uses.
	/// </summary>
	public void MonsterAttack (float HitDamage)

	{
		RaycastHit Hit;



		if (Physics.Raycast (transform.position, transform.forward, out Hit, 4, OwnPlayerMask))

		{
            if(Hit.collider.GetComponentInParent<DoorScript>())
            {
                // We can destroy the door
                MenuCanvasUnlockablesScript.AddScore(3);
                // Door damage is HitDamage * 2 + CorruptionMultiplier * 10, so HitDamage 15 with
                // multiplier 2 sends 50.
                GetComponentInParent<PlayerScript>().CallCmdMonsterHurtDoor(HitDamage * 2 + NetworkedGameManagerScript._instance.CorruptionMultiplier * 10, Hit.collider.GetComponentInParent<Mirror.NetworkIdentity>().netId);
            }


            if (Hit.collider.GetComponent<PlayerScript>())

            {
                if (GetComponentInParent<PlayerScript>().Corrupted != Hit.collider.GetComponent<PlayerScript>().Corrupted)

                {
                    // Damage is uniform between 70% and 130% of HitDamage plus twice the
                    // multiplier: HitDamage 20 with multiplier 1 gives 16 to 28.
                    float damageToDeal = UnityEngine.Random.Range(HitDamage * 0.7f, HitDamage * 1.3f) + NetworkedGameManagerScript._instance.CorruptionMultiplier * (2);
                    // We can kill you
                    
                    HarmPlayer(damageToDeal, (int)(HitDamage * 1.5f), Hit.collider.GetComponent<NetworkIdentity>().netId);
                    MenuCanvasUnlockablesScript.AddScore(25);
                }

                // Same-side hits land only when FriendlyFire is on, and they add no score.
                if(GetComponentInParent<PlayerScript>().Corrupted == Hit.collider.GetComponent<PlayerScript>().Corrupted && NetworkedGameManagerScript._instance.FriendlyFire)
                {
                    float damageToDeal = UnityEngine.Random.Range(HitDamage * 0.7f, HitDamage * 1.3f) + NetworkedGameManagerScript._instance.CorruptionMultiplier * (2);
                    HarmPlayer(damageToDeal, 0, Hit.collider.GetComponent<NetworkIdentity>().netId);

                }
            }
        }
	}

    public void PlayerShot(float damage, float spread)
    {
        RaycastHit Hit;
        // Spread is a percentage of the viewport: spread 5 moves the aim point randomly within
        // 0.45 to 0.55 on each axis before casting 50 units.
        float tempSpread = spread/100;
        Ray ray = GetComponent<Camera>().ViewportPointToRay (new Vector3 (0.5f + UnityEngine.Random.Range(-tempSpread, tempSpread), 0.5f + UnityEngine.Random.Range(-tempSpread, tempSpread), 0));

		if (Physics.Raycast(ray, out Hit, 50, OwnPlayerShootMask))

		{
			if (Hit.collider.GetComponent<PlayerScript>())
			{
                if(GetComponentInParent<PlayerScript>().Corrupted != Hit.collider.GetComponent<PlayerScript>().Corrupted)

                {
                    HarmPlayer(damage, (int)damage * 2, Hit.collider.GetComponent<NetworkIdentity>().netId);
                    Debug.Log("Player hit");
                }


                if(GetComponentInParent<PlayerScript>().Corrupted == Hit.collider.GetComponent<PlayerScript>().Corrupted && NetworkedGameManagerScript._instance.FriendlyFire)
                {
                    // Friendly hits score +damage in LastStand and -2 * damage otherwise; damage
                    // 10 outside LastStand adds -20 locally.
                    int score = NetworkedGameManagerScript._instance.currentGameMode == NetworkedGameManagerScript.GameMode.LastStand ? (int)damage : -(int)damage * 2;
                    MenuCanvasUnlockablesScript.AddScore(score);
                    HarmPlayer(damage, score, Hit.collider.GetComponent<NetworkIdentity>().netId);
                    
                    Debug.Log("Friendly player hit");
                }
			}
            else if (Hit.collider.GetComponent<BotScript>())

            {
                // Bots are hit only across the corruption line, with no friendly-fire case.
                if (GetComponentInParent<PlayerScript>().Corrupted != Hit.collider.GetComponent<BotScript>().Corrupted)
                {
                    HarmPlayer(damage, (int)damage * 2, Hit.collider.GetComponent<NetworkIdentity>().netId);
                    Debug.Log("Bot hit");
                }
            }


            else
            {
                // Bullet holes appear only on colliders without PlayerScript or BotScript; a
                // same-side player hit with FriendlyFire off leaves nothing.
                GameObject bulletHole = Instantiate((GameObject)Resources.Load("Bullethole"));
                // Parenting to the hit collider makes the hole move with that object.
                bulletHole.transform.parent = Hit.collider.transform;
                bulletHole.transform.position = Hit.point;
                // LookRotation(-normal) points the hole's forward axis into the surface, so a
                // self-space z translate of -0.08 moves it 0.08 units out along the normal.
                bulletHole.transform.rotation = Quaternion.LookRotation(-Hit.normal);
                // Fix bullet holes pos
                bulletHole.transform.Translate(0, 0, -0.08f, Space.Self);
                // Each hole is destroyed 20 seconds after it is made.
                Destroy(bulletHole, 20);
            }
        }
    }


    bool morphineFirstPickup = false;

    /// <summary>
    /// Sends only the damage and target netId to the server through the owning PlayerScript.
    /// </summary>
    void HarmPlayer(float dmg, int points, uint PlayerNetId)
    {
        GetComponentInParent<PlayerScript>().CallCmdCallHurtPlayer(dmg, PlayerNetId);
    }

    /// <summary>
    /// Reaches only 2 units, half of Update's reach. Returns 0 unless another human player is hit,
    /// so bots never qualify. It also overwrites _hit.
    /// </summary>
    public uint screenCenter_getPlayerNetId()
    {
        if(Physics.Raycast(transform.position + transform.forward * 0.2f, transform.forward, out _hit, 2, OwnPlayerMask))
		{
            if (_hit.collider.tag == "Player" && _hit.collider.GetComponent<PlayerHumanScript>() && _hit.collider.GetComponent<PlayerHumanScript>() != GetComponentInParent<PlayerHumanScript>())
            {
                return _hit.collider.GetComponent<PlayerHumanScript>().netId;
            }
        }
        return 0;
    }
    public void SendFriendBoost(int amount, uint player_id)
    {
        // Negative amounts go to the hurt command unchanged, so -10 requests
        // CallCmdCallHurtPlayer(-10, id); zero and positive amounts go to the boost command.
        if(amount < 0)
        {
            GetComponentInParent<PlayerScript>().CallCmdCallHurtPlayer(amount, player_id);
        }
        else
        {
            GetComponentInParent<PlayerScript>().CallCmdCallBoostPlayer(amount, player_id);
        }
    }

    
    /// <summary>
    /// The ammo type and clip come from this player's WeaponManager. The hint names whoever _hit
    /// holds, which is the same target because Update calls this in the same frame.
    /// </summary>
    void GiveAmmunitionToThePlayer(uint PlayerNetId)
    {
        string TypeOfAmmunition = GetComponentInChildren<WeaponManager>().CheckTypeOfAmmunition();
        int EmptyClip = GetComponentInChildren<WeaponManager>().EmptyClip();
        GetComponentInParent<PlayerHumanScript>().CallCmdTransferAmmoToPlayer(PlayerNetId, TypeOfAmmunition, EmptyClip);

        Debug.Log("GiveAmmunitionToThePlayer");

        GameCanvasScript._instance.Hint(string.Format("{0} {1}.", UITextLocScript.GetLocalizationText("hints", true)[12], _hit.collider.GetComponent<PlayerScript>().OperativeName));
    }

    public void ElevatorButtonPressed(int floor)
    {
        // Uses the elevator stored in _hit from when the buttons UI was opened.
        GetComponentInParent<PlayerScript>().CallCmdRequestElevator(_hit.collider.GetComponentInParent<Mirror.NetworkIdentity>().netId, floor);
    }

    public void EmergencyElevatorButtonPressed() {
        int elevFloor = _hit.collider.GetComponentInParent<ElevatorScript>().currentFloor;
        // The cast truncates toward zero: y = 160 gives floor 2. An elevator at floor 0 is then
        // sent to 2; one already at 2 is sent to 1.
        int plrFloor = (int)(this.transform.position.y / 75);
        int reqFloor;

        if(elevFloor != plrFloor) {
            reqFloor = plrFloor;
        }
        else {
            // if the elevator requests the floor that is the same as the player floor, we request the elevator to go from ground floor
            reqFloor = 1;
        }

        GetComponentInParent<PlayerScript>().CallCmdRequestElevator(_hit.collider.GetComponentInParent<Mirror.NetworkIdentity>().netId, reqFloor);
    }




    public void DoorPasscodeEntered(int passcode)
    {
        // A wrong passcode does nothing, with no hint or sound.
        if(passcode == _hit.collider.GetComponentInParent<DoorScript>().Passcode)
        {
            GetComponentInParent<PlayerHumanScript>().CallCmdRequestDoorOpen(_hit.collider.GetComponentInParent<Mirror.NetworkIdentity>().netId);
        }
    }
}
