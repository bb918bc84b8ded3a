/*
 * Animates two or three dice sliding across the screen: setDiceNum throws each die with a random
 * velocity, and each frame moves it, damps its speed by COF and resolves hits between dice; a die
 * below speed 1 stops on a face. When every die has stopped, ModeClose runs two seconds later and
 * returns the total of the faces. setCheat can fix the faces to reach a chosen total, and it must
 * run after OnStart, which clears CheatDice, and after setDiceNum, because it reads MaxDice.
 */
using System;
using System.Collections;
using UnityEngine;

public class GM_ROLLDICE : GameMode
{
	int MaxDice = 2;
	Vector3[] v = new Vector3[3];
	Rect[] hitRect = new Rect[3];
	/// <summary>
	/// Share of the speed kept each frame: a throw at speed 100 falls below 1 after 17 dampings,
	/// since 100 × 0.75^17 is about 0.75.
	/// </summary>
	float COF = 0.75f;
	int Result = -1;
	int[] CheatDice = new int[3];

	struct stDice
	{
		public int d1;
		public int d2;
		public int d3;
	};

	public GM_ROLLDICE()
	{
		UID = (int)eGAMEMODE.GM_ROLLDICE;
	}

	public override void OnStart()
	{
		CheatDice[0] = -1;
		CheatDice[1] = -1;
		CheatDice[2] = -1;
	}

	private bool isOverlapRect(Rect r1, Rect r2)
	{
		// The two rects overlap when, on both axes, the edge differences have opposite signs;
		// rects that only touch do not count.
		return (r1.xMax - r2.xMin) * (r1.xMin - r2.xMax) < 0 & (r1.yMin - r2.yMax) * (r1.yMax - r2.yMin) < 0;
	}

	/// <summary>
	/// Returns the first other die whose hit box, moved to its sprite position, overlaps rct, or -1
	/// if none does.
	/// </summary>
	private int getCollisionOther(int n, Rect rct)
	{
		for (int i = 0; i < MaxDice; i++)
		{
			if (i != n)
			{
				Rect r2 = new Rect(hitRect[i].xMin + getSpr("Dice" + (i + 1)).Info.X, hitRect[i].yMin + getSpr("Dice" + (i + 1)).Info.Y, hitRect[i].width, hitRect[i].height);
				if (isOverlapRect(rct, r2))
				{
					return i;
				}
			}
		}
		return -1;
	}

	private void UpdateDicePos(int n)
	{
		getSpr("Dice" + (n + 1)).Info.X += (int)v[n].x;
		getSpr("Dice" + (n + 1)).Info.Y += (int)v[n].z;
		if (v[n] != Vector3.zero)
		{
			// A moving die shows a random cell from 6 to 11, while stopped dice use cells 0 to 5
			// as their face.
			getSpr("Dice" + (n + 1)).Info.Cell = UnityEngine.Random.Range(6, 12);
		}
	}

	public override void OnUpdate()
	{
		int cnt = 0;
		for (int i = 0; i < MaxDice; i++)
		{
			// Stopped dice are counted on every frame, but a face is chosen only on the frame the
			// velocity is first set to zero.
			if (v[i].magnitude < 1.0f)
			{
				cnt++;
				if (v[i] == Vector3.zero)
				{
					continue;
				}
				v[i] = Vector3.zero;
				if (CheatDice[i] < 0)
				{
					getSpr("Dice" + (i + 1)).Info.Cell = UnityEngine.Random.Range(0, 6);
				}
				else
				{
					getSpr("Dice" + (i + 1)).Info.Cell = CheatDice[i];
				}
			}
			else
			{
				int l = getSpr("Dice" + (i + 1)).Info.X + (int)v[i].x;
				int t = getSpr("Dice" + (i + 1)).Info.Y + (int)v[i].z;
				// The hit box is the 40x40 square inset 20 from the sprite origin, matching hitRect.
				int col = getCollisionOther(i, new Rect(l + 20, t + 20, 40, 40));
				if (col >= 0)
				{
					Debug.Log("Collisioned!!!!!!!!!");
					// Fast hits swap velocities and add 10 along each one; a die that hits a
					// stopped one stops there and gets its face. Slow hits stop both dice on
					// their faces, random unless CheatDice sets them.
					if (v[i].magnitude > 10)
					{
						Vector3 swap = v[i];
						v[i] = v[col] + v[col].normalized * 10;
						v[col] = swap + swap.normalized * 10;
						if (v[i] == Vector3.zero)
						{
							getSpr("Dice" + (i + 1)).Info.Cell = (CheatDice[i] < 0) ? UnityEngine.Random.Range(0, 6) : CheatDice[i];
						}
					}
					else
					{
						v[i] = Vector3.zero;
						getSpr("Dice" + (i + 1)).Info.Cell = (CheatDice[i] < 0) ? UnityEngine.Random.Range(0, 6) : CheatDice[i];
						v[col] = Vector3.zero;
						getSpr("Dice" + (col + 1)).Info.Cell = (CheatDice[col] < 0) ? UnityEngine.Random.Range(0, 6) : CheatDice[col];
					}
				}
				v[i] = COF * v[i];
			}
			UpdateDicePos(i);
		}
		// isTrigExist keeps the close from being queued again on later frames.
		if (cnt == MaxDice && !isTrigExist(ModeClose))
		{
			addTrigList(2.0f, ModeClose);
		}
	}

	private void ModeClose(object obj)
	{
		gameMgr.returnValue.Value = 0;
		for (int i = 0; i < MaxDice; i++)
		{
			int r = getSpr("Dice" + (i + 1)).Info.Cell;
			// The faces are 0-based cells, so cells 2 and 4 give 3 + 5 = 8.
			gameMgr.returnValue.Value += r + 1;
		}
		RemoveMode();
	}

	public void setDiceNum(int n)
	{
		MaxDice = n;
		for (int i = 0; i < MaxDice; i++)
		{
			// The dice are thrown at a random angle from 195 to 239 degrees around Y, with speed
			// 100 to 149. v, hitRect and CheatDice hold at most three dice.
			float a = (float)UnityEngine.Random.Range(195, 240);
			v[i] = Quaternion.Euler(0, a, 0) * Vector3.right;
			float s = (float)UnityEngine.Random.Range(100, 150);
			v[i].Normalize();
			v[i] = s * v[i];
			getSpr("Dice" + (i + 1)).Info.Visible = true;
			getSpr("Dice" + (i + 1)).setEnabled(true);
			hitRect[i] = new Rect(20, 20, 40, 40);
		}
		gameMgr.PlaySe("se003", false);
	}

	public void setCheat(int n)
	{
		// Lists every face combination that sums to n and picks one at random, so n = 3 with two
		// dice gives 1+2 or 2+1, stored 0-based. A negative n returns early, and an unreachable n
		// or a dice count other than 2 or 3 leaves CheatDice unchanged.
		Result = n;
		ArrayList al = new ArrayList();
		if (n < 0)
		{
			return;
		}
		if (MaxDice == 2)
		{
			for (int i = 1; i <= 6; i++)
			{
				for (int j = 1; j <= 6; j++)
				{
					if (i + j == n)
					{
						stDice d;
						d.d1 = i;
						d.d2 = j;
						d.d3 = -1;
						al.Add(d);
					}
				}
			}
		}
		if (MaxDice == 3)
		{
			for (int i = 1; i <= 6; i++)
			{
				for (int j = 1; j <= 6; j++)
				{
					for (int k = 1; k <= 6; k++)
					{
						if (i + j + k == n)
						{
							stDice d;
							d.d1 = i;
							d.d2 = j;
							d.d3 = k;
							al.Add(d);
						}
					}
				}
			}
		}
		if (al.Count > 0)
		{
			int m = UnityEngine.Random.Range(0, al.Count);
			if (((stDice)al[m]).d1 > 0)
			{
				CheatDice[0] = ((stDice)al[m]).d1 - 1;
			}
			if (((stDice)al[m]).d2 > 0)
			{
				CheatDice[1] = ((stDice)al[m]).d2 - 1;
			}
			if (((stDice)al[m]).d3 > 0)
			{
				CheatDice[2] = ((stDice)al[m]).d3 - 1;
			}
		}
		Debug.Log("CD1 = " + CheatDice[0]);
		Debug.Log("CD2 = " + CheatDice[1]);
		Debug.Log("CD3 = " + CheatDice[2]);
	}
}
