/*
 * Drives a unit's GAF vector animations by searching the GameObject tree under unit.SWF for movie
 * clips by name and switching their sequences. The mimic methods choose which ability icons and
 * head overlay to show from the unit's two ability slots. They record the active ability in
 * currentActiveAbility, which CoChangeEnemyAnimation later reads to dress attack poses.
 * CoChangeEnemyAnimation and CoChangePlayerAnimation switch the body clip to the sequence named
 * after an enum value and restart the matching child clip at a given frame. The player coroutine
 * numbers each call, so a delayed fall-back to an idle pose is dropped when a newer animation has
 * started.
 */
using UnityEngine;
using System.Collections;
using GAF;
using GAF.Core;

/// <summary>
/// Needs a Unit on the same GameObject; SetupMimicAbility also needs an AI component there.
/// </summary>
public class AnimationController : MonoBehaviour
{
    private Unit unit;
    /// <summary>
    /// The ability treated as active for a mimic; written by SetupMimicAbility and
    /// UpdateMimicAbility and read by CoChangeEnemyAnimation when it plays the attack animation.
    /// </summary>
    public Unit.AbilityType currentActiveAbility;
    /// <summary>
    /// Count of CoChangePlayerAnimation calls so far; each call keeps its own number and compares
    /// it after a wait to tell whether a newer call has taken over.
    /// </summary>
    private int playerAnimationCount;

	/// <summary>
	/// Caches the Unit that every other method reads; they all dereference unit.SWF, so it must be
	/// set before any of them runs.
	/// </summary>
	void Awake ()
    {
        unit = GetComponent<Unit>(); 
    }

    /// <summary>
    /// Removes this component when the object is despawned, so a reused object does not carry it
    /// over.
    /// </summary>
    void OnDespawned()
    {
        Destroy(gameObject.GetComponent<AnimationController>());
    }

    /// <summary>
    /// for mimic
    /// </summary>
    public void SetupMimicAbility()
    {
        // Sets every named clip of a mimic in one pass. For each clip it first writes a default
        // (empty icons, normal head, flying or normal wings) and then lets later checks overwrite
        // it, so the last setSequence on a clip wins. Sequence names are often built from
        // AbilityType.ToString(), so enum names must match the sequences in the GAF asset.
        var GAFclips = unit.SWF.GetComponentsInChildren<GAFMovieClip>();

        foreach (var GAFclip in GAFclips)
        {
            if (GAFclip.name == "flyingAbility_clip")
            {
                if (unit.canFly)
                {
                    GAFclip.setSequence("flying", true);
                }
                else
                {
                    GAFclip.setSequence("normal", true);
                }
                
            }
            if (GAFclip.name == "abilityInactive_clip")
            {
                GAFclip.setSequence("empty", true);
            }
            if (GAFclip.name == "activeAbility_clip")
            {
                GAFclip.setSequence("empty", true);
            }
            if (GAFclip.name == "headAbility_clip")
            {
                GAFclip.setSequence("normal", true);
            }
           
            // Shield branch: the shield clip shows the shield and the other slot becomes the
            // active ability; if both slots hold shield, activeType keeps its bomb default.
            if(unit.abilityTypes[0] == Unit.AbilityType.shield || unit.abilityTypes[1] == Unit.AbilityType.shield)
            {
                if(GAFclip.name == "shieldAbility_clip")
                {
                    GAFclip.setSequence("shield", true);
                }

                // Example: abilityTypes [shield, ranged] gives activeType ranged, so
                // activeAbility_clip plays "ranged"; [teleport, shield] gives teleport, which has
                // no icon and sets the head to "teleportActive".
                Unit.AbilityType activeType = Unit.AbilityType.bomb;

                if (unit.abilityTypes[0] != Unit.AbilityType.shield)
                {
                    activeType = unit.abilityTypes[0];
                }else if(unit.abilityTypes[1] != Unit.AbilityType.shield)
                {
                    activeType = unit.abilityTypes[1];
                }

                currentActiveAbility = activeType;

                switch (activeType)
                {
                    case Unit.AbilityType.meele:
                    case Unit.AbilityType.ranged:
                    case Unit.AbilityType.hook:
                    case Unit.AbilityType.bomb:
                        if (GAFclip.name == "activeAbility_clip")
                        {
                            GAFclip.setSequence(activeType.ToString(), true);
                        }
                        if (GAFclip.name == "headAbility_clip")
                        {
                            GAFclip.setSequence("normal", true);
                        }
                        break;

                    // Push and teleport have no icon on activeAbility_clip; they are shown only
                    // through the head overlay.
                    case Unit.AbilityType.push:

                        if (GAFclip.name == "headAbility_clip")
                        {
                            GAFclip.setSequence("pushActive", true);
                        }
                        break;

                    case Unit.AbilityType.teleport:
                        if (GAFclip.name == "headAbility_clip")
                        {
                            GAFclip.setSequence("teleportActive", true);
                        }
                        break;
                }
            }
            else
            {
                // No shield: slot 0 is the active ability and slot 1 the inactive one. Only meele,
                // ranged, hook and bomb get icons; the other types are handled by the head checks
                // below.
                if (GAFclip.name == "shieldAbility_clip")
                {
                    GAFclip.setSequence("empty", true);
                }
                currentActiveAbility = unit.abilityTypes[0];
                switch (unit.abilityTypes[0])
                {
                    case Unit.AbilityType.meele:
                    case Unit.AbilityType.ranged:
                    case Unit.AbilityType.hook:
                    case Unit.AbilityType.bomb:
                        if (GAFclip.name == "activeAbility_clip")
                        {
                            GAFclip.setSequence(unit.abilityTypes[0].ToString(), true);
                        }
                        break;

                }

                switch (unit.abilityTypes[1])
                {
                    case Unit.AbilityType.meele:
                    case Unit.AbilityType.ranged:
                    case Unit.AbilityType.hook:
                    case Unit.AbilityType.bomb:

                        if (GAFclip.name == "abilityInactive_clip")
                        {
                            GAFclip.setSequence(unit.abilityTypes[1].ToString(), true);
                        }
                        break;
                }

                if (unit.abilityTypes[0] == Unit.AbilityType.push && unit.abilityTypes[0] == Unit.AbilityType.teleport ||   
                    unit.abilityTypes[1] == Unit.AbilityType.teleport && unit.abilityTypes[1] == Unit.AbilityType.push)
                {
                    if (GAFclip.name == "headAbility_clip")
                    {
                        GAFclip.setSequence("normal", true);
                    }

                    continue;
                }

                // Both slots hold push or teleport: the head shows a combined overlay whose
                // sequence depends on slot 0, and continue skips the single-ability head checks
                // below for this clip.
                if ((unit.abilityTypes[0] == Unit.AbilityType.push || unit.abilityTypes[0] == Unit.AbilityType.teleport) &&
                    (unit.abilityTypes[1] == Unit.AbilityType.teleport || unit.abilityTypes[1] == Unit.AbilityType.push))
                {

                    if (unit.abilityTypes[0] == Unit.AbilityType.teleport)
                    {
                        if (GAFclip.name == "headAbility_clip")
                        {
                            GAFclip.setSequence("teleportPushActive", true);
                        }
                    }
                    else if (unit.abilityTypes[0] == Unit.AbilityType.push)
                    {
                        if (GAFclip.name == "headAbility_clip")
                        {
                            GAFclip.setSequence("teleportPushInactive", true);
                        }
                    }

                    continue;
                }






                // Only one head ability: pushActive or teleportActive is shown whichever slot
                // holds it, with push checked first.
                if (unit.abilityTypes[0] == Unit.AbilityType.push || unit.abilityTypes[1] == Unit.AbilityType.push)
                {
                    if (GAFclip.name == "headAbility_clip")
                    {
                        GAFclip.setSequence("pushActive", true);
                    }
                }
                else if (unit.abilityTypes[0] == Unit.AbilityType.teleport || unit.abilityTypes[1] == Unit.AbilityType.teleport)
                {
                    if (GAFclip.name == "headAbility_clip")
                    {
                        GAFclip.setSequence("teleportActive", true);
                    }
                }
            }

           

            

        }

        // Hands the chosen active ability to the AI component, which must exist on this
        // GameObject.
        GetComponent<AI>().nextAbilityType = currentActiveAbility;

        // Random.Range with int bounds excludes the upper one, so idle starts at a frame from 1 to
        // 19 and mimics set up at the same time need not play in step.
        StartCoroutine(CoChangeEnemyAnimation(EnemyAnimation.idle, UnityEngine.Random.Range(1, 20)));
    }

    /// <summary>
    /// Redraws a mimic's icons and head after the active ability changes: ability1type becomes the
    /// newly active slot and ability2type the other. Any value not equal to abilityTypes[0] is
    /// treated as slot 1. Unlike SetupMimicAbility, it touches neither the shield nor the flying
    /// clip.
    /// </summary>
    public void UpdateMimicAbility(Unit.AbilityType activeAbilityType)
    {
        currentActiveAbility = activeAbilityType;

        Unit.AbilityType ability1type = Unit.AbilityType.bomb;
        Unit.AbilityType ability2type = Unit.AbilityType.bomb;
        
        if (activeAbilityType == unit.abilityTypes[0])
        {
            ability1type = unit.abilityTypes[0];
            ability2type = unit.abilityTypes[1];
        }
        else
        {
            ability1type = unit.abilityTypes[1];
            ability2type = unit.abilityTypes[0];
        }

        var GAFclips = unit.SWF.GetComponentsInChildren<GAFMovieClip>();

        foreach (var GAFclip in GAFclips)
        {
            // Resets the three overlay clips first, so only the checks below that match leave a
            // non-default sequence.
            if (GAFclip.name == "activeAbility_clip")
            {
                GAFclip.setSequence("empty", true);
            }
            if (GAFclip.name == "abilityInactive_clip")
            {
                GAFclip.setSequence("empty", true);
            }
            if (GAFclip.name == "headAbility_clip")
            {
                GAFclip.setSequence("normal", true);
            }

            switch (ability1type)
            {
                case Unit.AbilityType.meele:
                case Unit.AbilityType.ranged:
                case Unit.AbilityType.hook:
                case Unit.AbilityType.bomb:
                    if (GAFclip.name == "activeAbility_clip")
                    {
                        GAFclip.setSequence(ability1type.ToString(), true);
                    }
                    break;
            }

            switch (ability2type)
            {
                case Unit.AbilityType.meele:
                case Unit.AbilityType.ranged:
                case Unit.AbilityType.hook:
                case Unit.AbilityType.bomb:
                    if (GAFclip.name == "abilityInactive_clip")
                    {
                        GAFclip.setSequence(ability2type.ToString(), true);
                    }
                    break;
            }

            // Example: with slots [push, teleport], teleport active gives "teleportPushActive" and
            // push active gives "teleportPushInactive"; continue keeps the single-ability checks
            // from overwriting it.
            if ((unit.abilityTypes[0] == Unit.AbilityType.push || unit.abilityTypes[0] == Unit.AbilityType.teleport) &&
                (unit.abilityTypes[1] == Unit.AbilityType.teleport || unit.abilityTypes[1] == Unit.AbilityType.push))
            {
                if (ability1type == Unit.AbilityType.teleport)
                {
                    if (GAFclip.name == "headAbility_clip")
                    {
                        GAFclip.setSequence("teleportPushActive", true);
                    }
                }
                else if (ability1type == Unit.AbilityType.push)
                {
                    if (GAFclip.name == "headAbility_clip")
                    {
                        GAFclip.setSequence("teleportPushInactive", true);
                    }
                }
                continue;
                
            }

            // Example: slots [hook, push]. Activating push gives ability1type push, so the active
            // icon stays empty, abilityInactive_clip plays "hook" and the head plays "pushActive".
            // Activating hook shows "hook" on the active icon and "pushInactive" on the head.
            if (unit.abilityTypes[0] == Unit.AbilityType.push || unit.abilityTypes[1] == Unit.AbilityType.push)
            {
                if (ability1type == Unit.AbilityType.push)
                {
                    if (GAFclip.name == "headAbility_clip")
                    {
                        GAFclip.setSequence("pushActive", true);
                    }
                }
                else if (ability2type == Unit.AbilityType.push)
                {
                    if (GAFclip.name == "headAbility_clip")
                    {
                        GAFclip.setSequence("pushInactive", true);
                    }
                }
            }
            else if (unit.abilityTypes[0] == Unit.AbilityType.teleport || unit.abilityTypes[1] == Unit.AbilityType.teleport)
            {
                if (ability1type == Unit.AbilityType.teleport)
                {
                    if (GAFclip.name == "headAbility_clip")
                    {
                        GAFclip.setSequence("teleportActive", true);
                    }
                }
                else if (ability2type == Unit.AbilityType.teleport)
                {
                    if (GAFclip.name == "headAbility_clip")
                    {
                        GAFclip.setSequence("teleportInactive", true);
                    }
                }
            }
        }

        // Restarts idle at a random frame from 1 to 19 once the overlays have changed.
        StartCoroutine(CoChangeEnemyAnimation(EnemyAnimation.idle, UnityEngine.Random.Range(1, 20)));

    }
    /// <summary>
    /// Switches an enemy's body clip (anim_clip) to the sequence named after anim, adding the
    /// "Flying" suffix for flying mimics, then restarts the child clip of the same name plus
    /// "_clip". A frame of 99 means play from frame 1; any other value is cast to uint and used as
    /// the start frame. All work is done before the single yield, so it is applied as soon as
    /// StartCoroutine is called.
    /// </summary>
    public IEnumerator CoChangeEnemyAnimation(EnemyAnimation anim, int frame = 99)
    {
        GAFMovieClip[] GAFclips = unit.SWF.GetComponentsInChildren<GAFMovieClip>();

        foreach (GAFMovieClip GAFclip in GAFclips)
        {
            if (GAFclip.name == "anim_clip")
            {
                if (unit.unitType == Unit.UnitType.enemyMimic)
                {
                    if (unit.canFly)
                    {
                        GAFclip.setSequence(anim.ToString() + "Flying", true);
                    }
                    else
                    {
                        GAFclip.setSequence(anim.ToString(), true);
                    }
                }
                else
                {
                    GAFclip.setSequence(anim.ToString(), true);
                }

                GAFMovieClip[] GAFchildren = GAFclip.GetComponentsInChildren<GAFMovieClip>();

                foreach (GAFMovieClip GAFchild in GAFchildren)
                {
                    if (unit.unitType == Unit.UnitType.enemyMimic)
                    {
                        if (unit.canFly)
                        {
                            //movieclip
                            if (GAFchild.name == anim.ToString() + "Flying_clip")
                            {
                                if (frame == 99)
                                {
                                    GAFchild.gotoAndPlay(1);                                    
                                }
                                else
                                {
                                    GAFchild.gotoAndPlay((uint)frame);
                                }
                            }
                           
                        }
                        else
                        {
                            if (GAFchild.name == anim.ToString() + "_clip")
                            {
                                if(frame == 99)
                                {
                                    GAFchild.gotoAndPlay(1);
                                }else
                                {
                                    GAFchild.gotoAndPlay((uint)frame);
                                }
                            }
                        }
                        // For a mimic's attack, each child clip's descendants named
                        // activeAbility_clip are set to the active weapon, so the attack pose
                        // shows the same icon the setup chose; push, teleport and shield leave
                        // them unchanged.
                        if (anim == EnemyAnimation.attack)
                        {
                            switch (currentActiveAbility)
                            {
                                case Unit.AbilityType.meele:
                                case Unit.AbilityType.ranged:
                                case Unit.AbilityType.hook:
                                case Unit.AbilityType.bomb:
                                    {
                                        GAFMovieClip[] GAFchildren2 = GAFchild.GetComponentsInChildren<GAFMovieClip>();

                                        foreach (GAFMovieClip GAFchild2 in GAFchildren2)
                                        {
                                            if (GAFchild2.name == "activeAbility_clip")
                                            {
                                                GAFchild2.setSequence(currentActiveAbility.ToString(), true);
                                            }
                                        }
                                        break;
                                    }
                            }
                        }
                    }
                    else
                    {
                        // Non-mimic enemies have no flying variant or ability icon; only the
                        // matching child clip is restarted.
                        if (GAFchild.name == anim.ToString() + "_clip")
                        {
                            if (frame == 99)
                            {
                                GAFchild.gotoAndPlay(1);
                            }
                            else
                            {
                                GAFchild.gotoAndPlay((uint)frame);
                            }
                        }
                    }
                }
                
            }
        }
        yield return null;
    }

    /// <summary>
    /// Player counterpart of CoChangeEnemyAnimation, working on "_ANIM_clip". It also sets the
    /// equip overlay and, for some one-shot poses, waits and then starts itself again.
    /// </summary>
    public IEnumerator CoChangePlayerAnimation(PlayerAnimation anim, int frame = 99)
    {
        // Example: a hook call gets number 1 and waits 0.5 s; if a leap call arrives meanwhile it
        // takes number 2, so the hook call sees 1 != 2 and does not start hookIdle. The fall-back
        // call itself also takes a new number.
        int animationCount = ++playerAnimationCount;
        GAFMovieClip[] GAFclips = unit.SWF.GetComponentsInChildren<GAFMovieClip>();

        foreach (GAFMovieClip GAFclip in GAFclips)
        {
            if (GAFclip.name == "_ANIM_clip")
            {
                GAFclip.setSequence(anim.ToString(), true);

                GAFMovieClip[] GAFchildren = GAFclip.GetComponentsInChildren<GAFMovieClip>();

                foreach (GAFMovieClip GAFchild in GAFchildren)
                {
                    if (GAFchild.name == anim.ToString() + "_clip")
                    {
                        if (frame == 99)
                        {
                            GAFchild.gotoAndPlay(1);
                        }
                        else
                        {
                            GAFchild.gotoAndPlay((uint)frame);
                        }

                        GAFMovieClip[] GAFchildren2 = GAFchild.GetComponentsInChildren<GAFMovieClip>();

                        foreach (GAFMovieClip GAFchild2 in GAFchildren2)
                        {
                            // The equip overlay shows what the player carries besides the pose's
                            // own item. Hook poses add the shield only if unit.hasShield, shield
                            // poses show the hook, and idle, leap and stun show both or just the
                            // hook. Other values, such as exit, leave it as it was.
                            if (GAFchild2.name == "equip_clip")
                            {

                                switch (anim)
                                {
                                    case PlayerAnimation.hook:
                                    case PlayerAnimation.hookActive:
                                    case PlayerAnimation.hookIdle:
                                    case PlayerAnimation.hookInactive:
                                    case PlayerAnimation.hookThrow:
                                        if (unit.hasShield)
                                        {
                                            GAFchild2.setSequence("shield", true);
                                        }
                                        else
                                        {
                                            GAFchild2.setSequence("empty", true);
                                        }
                                        break;
                                    case PlayerAnimation.shield:
                                    case PlayerAnimation.shieldActive:
                                    case PlayerAnimation.shieldIdle:
                                    case PlayerAnimation.shieldInactive:
                                    case PlayerAnimation.shieldThrow:
                                    case PlayerAnimation.shieldBash:
                                        {
                                            GAFchild2.setSequence("hook", true);
                                            break;
                                        }

                                    case PlayerAnimation.idle:
                                    case PlayerAnimation.leap:
                                    case PlayerAnimation.leapUp:
                                    case PlayerAnimation.leapDown:
                                    case PlayerAnimation.stun:

                                        if (unit.hasShield)
                                        {
                                            GAFchild2.setSequence("hookandshield", true);
                                        }
                                        else
                                        {
                                            GAFchild2.setSequence("hook", true);
                                        }
                                        break;

                                }
                            }
                        }

                        // One-shot hook and shield poses fall back to their idle pose after a
                        // fixed delay by starting this coroutine again, unless another animation
                        // started meanwhile.
                        switch (anim)
                        {
                            case PlayerAnimation.hook:
                            case PlayerAnimation.hookInactive:
                                // The wait happens inside the clip loops, so any clips after this
                                // one are processed only after the delay.
                                yield return new WaitForSeconds(0.5f);
                                if (animationCount == playerAnimationCount)
                                    StartCoroutine(CoChangePlayerAnimation(PlayerAnimation.hookIdle, 99));
                                break;
                            case PlayerAnimation.shield:
                            case PlayerAnimation.shieldInactive:
                                yield return new WaitForSeconds(0.4f);
                                if (animationCount == playerAnimationCount)
                                    StartCoroutine(CoChangePlayerAnimation(PlayerAnimation.shieldIdle));
                                break;
                        }


                    }
                }

            }
        }
        yield return null;
    }

    /// <summary>
    /// Member names are used directly as GAF sequence names and as clip-name prefixes (name plus
    /// "_clip" or "Flying_clip"), so renaming one needs the same change in the animation asset.
    /// </summary>
    public enum EnemyAnimation
    {
        idle,
        attack,
        stun
    }

    /// <summary>
    /// Member names double as sequence names under "_ANIM_clip" and, with "_clip" appended, as
    /// child clip names; a rename must match the asset.
    /// </summary>
    public enum PlayerAnimation
    {
        idle,
        hook,
        hookActive,
        hookIdle,
        hookInactive,
        hookThrow,
        shield,
        shieldActive,
        shieldIdle,
        shieldInactive,
        shieldThrow,
        shieldBash,
        leap,
        leapUp,
        leapDown,
        stun,
        exit
    }


}
