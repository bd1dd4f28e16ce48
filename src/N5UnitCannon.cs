/*
 * Drives a turret through player-state events and coroutine states. ATTACK arms the cannon, copies
 * its slot's ball list and starts SEARCH, which picks a live block from the enemy grid. The base
 * class then turns toward that block, and FIRE spends the copied balls one per attackSpeed
 * interval, launching pooled cannonballs. STAGE_END disarms the cannon and shows the inventory
 * total again. Firing removes balls from the copy, a separate List, so removals there leave the
 * inventory's own list untouched.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class N5UnitCannon : N5UnitCannonBase
{
	public Vector3 positionOffset = new Vector3(0f, 5f, 0f);

	/// <summary>
	/// True between ATTACK and STAGE_END; SEARCH only moves on to LOOKAT while it is set.
	/// </summary>
	private bool activeCannon;

	protected void Awake()
	{
		base.Awake();
		LsEventListener.AddListener("EVENT_PLAYER_STATE", this);
	}

	protected void OnDestroy()
	{
		LsEventListener.RemoveListener(this);
	}

	private bool IsDeadBlock()
	{
		// A block that is dead or whose object has been deactivated counts as gone; either one
		// ends the FIRE loop and sends the cannon back to SEARCH.
		return targetBlock.GetState() == N5UnitBlock.BlockState.DEAD || !targetBlock.gameObject.activeSelf;
	}

	private void EVENT_PLAYER_STATE(N5UnitPlayer.PlayerState inState)
	{
		if (!base.gameObject.activeSelf)
		{
			return;
		}
		if (inState == N5UnitPlayer.PlayerState.ATTACK)
		{
			SetNextState(N5UnitCannonBase.CannonState.SEARCH);
			N5Inven.Cannon cannon = N5Inven.Static.GetCannonFromSlot(cannonSlot);
			// With no cannon in the slot the copy is empty, which makes FIRE drop straight back to
			// IDLE.
			this.listCannonBallCopy = (cannon != null) ? new List<N5Inven.CannonBall>(cannon.GetBallList()) : new List<N5Inven.CannonBall>();
			this.activeCannon = true;
		}
		if (inState == N5UnitPlayer.PlayerState.STAGE_END)
		{
			SetNextState(N5UnitCannonBase.CannonState.IDLE);
			this.activeCannon = false;
			N5Inven.Cannon cannonFromSlot = N5Inven.Static.GetCannonFromSlot(cannonSlot);
			if (cannonFromSlot != null)
			{
				WriteCannonDigit(cannonFromSlot.GetBallList());
			}
		}
	}

	protected System.Collections.IEnumerator FIRE_STATE()
	{
		yield return new WaitForSeconds(this.attackSpeed);
		if (N5Inven.Static.GetCannonFromSlot(this.cannonSlot) == null)
		{
			this.SetNextState(N5UnitCannonBase.CannonState.IDLE);
			this.NextState();
		}
		else
		{
			if (this.listCannonBallCopy.Count < 1)
			{
				this.SetNextState(N5UnitCannonBase.CannonState.IDLE);
				this.NextState();
				yield break;
			}
			this.WriteCannonDigit(this.listCannonBallCopy);
			while (this.m_State == N5UnitCannonBase.CannonState.FIRE)
			{
				if (this.IsDeadBlock())
				{
					this.SetNextState(N5UnitCannonBase.CannonState.SEARCH);
					break;
				}
				// The height difference is dropped so the turret only yaws toward the target while
				// firing.
				Vector3 toTarget = this.targetBlock.transform.position - base.transform.position;
				toTarget.y = 0f;
				Quaternion rotation = Quaternion.LookRotation(toTarget.normalized, Vector3.up);
				base.transform.rotation = Quaternion.Slerp(base.transform.rotation, rotation, Time.deltaTime * constRotationLerpRatio);
				if (this.listCannonBallCopy.Count > 0)
				{
					// Balls are spent front to back and the label is refreshed after each removal,
					// e.g. damages 10, 20, 30 show 60 before the first shot and then 50.
					int level = this.listCannonBallCopy[0].level;
					this.listCannonBallCopy.RemoveAt(0);
					this.WriteCannonDigit(this.listCannonBallCopy);
					int nDamage = N5Config.Static.arrayCannonBallDamageFromLevel[level];
					// The pool key is the level padded to two digits, e.g. level 3 takes from
					// "CANNON_BALL_03".
					string poolName = "CANNON_BALL_" + string.Format("{0:D2}", level);
					GameObject go = LsObjectPool.Static.Take(poolName);
					go.SetActive(true);
					go.transform.position = this.transformCache.position + this.positionOffset;
					N5UnitCannonBall cannonBall = go.GetComponent<N5UnitCannonBall>();
					cannonBall.Fire(this.targetBlock, N5Config.Static.cannonFireAngle, nDamage);
					this.particleFire.Clear(true);
					this.particleFire.Play(true);
					this.animControl.SetTrigger("attack");
					LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", new object[]
					{
						SOUND_FX.CANNON_FIRE
					});
					yield return new WaitForSeconds(this.attackSpeed);
				}
				else
				{
					// Out of balls: the loop ends at its next check, after the frame yield below,
					// and NextState then leaves FIRE.
					this.SetNextState(N5UnitCannonBase.CannonState.IDLE);
				}
				yield return null;
			}
			this.NextState();
		}
		yield break;
	}

	protected IEnumerator SEARCH_STATE()
	{
		// Scans grid rows from the highest depth index down to 0 and targets the live block with
		// the least health in the first row that holds one; rows with only dead blocks are
		// skipped.
		N5UnitBlock[,] arrayEnemyForce = this.enemyForce.GetEnemyForceArray();
		this.targetBlock = null;
		List<N5UnitBlock> listBlock = new List<N5UnitBlock>();
		int j = N5EnemyForce.constTileNumberDepth - 1;
		while (j >= 0)
		{
			for (int i = 0; i < N5EnemyForce.constTileNumberWidth; i++)
			{
				// Any occupied cell, live or dead, leaves targetBlock set, and that makes the row
				// get examined below; the loop stops early at the first live block.
				if (arrayEnemyForce[i, j])
				{
					this.targetBlock = arrayEnemyForce[i, j];
				}
				if (this.targetBlock)
				{
					if (this.targetBlock.GetState() != N5UnitBlock.BlockState.DEAD)
					{
						break;
					}
				}
			}
			if (this.targetBlock)
			{
				listBlock.Clear();
				for (int l = 0; l < N5EnemyForce.constTileNumberWidth; l++)
				{
					this.targetBlock = arrayEnemyForce[l, j];
					if (this.targetBlock)
					{
						if (this.targetBlock.GetState() != N5UnitBlock.BlockState.DEAD)
						{
							listBlock.Add(this.targetBlock);
						}
					}
				}
				// Sorts by rising health, so with healths 30, 10, 20 the block with 10 becomes the
				// target; the comparer never returns 0, so the order among equal healths is not
				// fixed.
				listBlock.Sort((N5UnitBlock left, N5UnitBlock right) => (left.GetHealth() < right.GetHealth()) ? -1 : 1);
				if (listBlock.Count > 0)
				{
					this.targetBlock = listBlock[0];
					break;
				}
				this.targetBlock = null;
			}
			j--;
		}
		if (this.targetBlock)
		{
			this.targetTransform = this.targetBlock.transform;
		}
		// A target found while the cannon is disarmed still sets targetTransform, but the cannon
		// stays in IDLE.
		if (this.targetBlock && this.activeCannon)
		{
			this.SetNextState(N5UnitCannonBase.CannonState.LOOKAT);
		}
		else
		{
			this.SetNextState(N5UnitCannonBase.CannonState.IDLE);
		}
		this.NextState();
		yield return null;
		yield break;
	}
}
