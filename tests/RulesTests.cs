/*
 * Checks core rules without a scene. Hull.Split and Hull.Piece must return closed meshes on the
 * correct sides whose volumes add back to the whole. EvaluateFood must map frying, sub-foods and
 * spice to a reaction. DataJaryo must set isStarving only when the saved LastTime is more than
 * StarvingHours old. Volume and Closed test closure by measuring signed volume from two different
 * points.
 */
using System;
using UnityEngine;
using Xunit;

// Rules the game rests on: the knife's mesh cutting, the character's food scoring, and the starving greeting's clock.
public class RulesTests
{
	/// <summary>
	/// A cube of side 2h centred at the origin: bits 0, 1 and 2 of a vertex index choose -h or +h
	/// for x, y and z. Each quad in q becomes triangles (a, b, c) and (a, c, d); Cube(0.5f) has
	/// volume 1.
	/// </summary>
	static Mesh Cube(float h)
	{
		var v = new Vector3[8];
		for (int i = 0; i < 8; i++)
			v[i] = new Vector3((i & 1) == 0 ? -h : h, (i & 2) == 0 ? -h : h, (i & 4) == 0 ? -h : h);
		int[] q = { 0, 2, 3, 1, 4, 5, 7, 6, 0, 1, 5, 4, 2, 6, 7, 3, 0, 4, 6, 2, 1, 3, 7, 5 }, t = new int[36];
		for (int f = 0; f < 6; f++)
			Array.Copy(new[] { q[f * 4], q[f * 4 + 1], q[f * 4 + 2], q[f * 4], q[f * 4 + 2], q[f * 4 + 3] }, 0, t, f * 6, 6);
		return new Mesh { vertices = v, triangles = t };
	}

	// Signed volume seen from o: the same from any o only when the mesh is closed.
	static float Volume(Mesh m, Vector3 o)
	{
		Vector3[] v = m.vertices;
		int[] t = m.triangles;
		float s = 0f;
		for (int i = 0; i < t.Length; i += 3)
			s += Vector3.Dot(v[t[i]] - o, Vector3.Cross(v[t[i + 1]] - o, v[t[i + 2]] - o)) / 6f;
		return s;
	}

	/// <summary>
	/// Requires the volumes from the origin and from (3, -2, 1) to agree to 3 places before
	/// returning the volume.
	/// </summary>
	static float Closed(Hull h)
	{
		Mesh m = h.GetMesh();
		float vol = Volume(m, Vector3.zero);
		Assert.Equal(vol, Volume(m, new Vector3(3f, -2f, 1f)), 3);
		return vol;
	}

	[Fact]
	public void Rules_KnifeCutsAClosedMeshIntoClosedPiecesOnTheirOwnSides()
	{
		Host.Reset();
		Hull cube = new Hull(Cube(0.5f)), a, b;
		Vector3 p = new Vector3(0.1f, 0.05f, -0.1f), n = new Vector3(1f, 0.5f, 0.3f).normalized;
		// Every vertex of a must lie on the normal's side of the plane and every vertex of b on
		// the other, within 1e-5. Both pieces must be closed and above 0.2 in volume, and together
		// must make up the cube's 1.
		cube.Split(p, n, true, out a, out b);
		Assert.All(a.GetMesh().vertices, v => Assert.True(Vector3.Dot(v - p, n) > -1e-5f));
		Assert.All(b.GetMesh().vertices, v => Assert.True(Vector3.Dot(v - p, n) < 1e-5f));
		float va = Closed(a), vb = Closed(b);
		Assert.True(va > 0.2f && vb > 0.2f);
		Assert.Equal(1f, va + vb, 4);
		// A plane at x = 0.6 misses the cube: a must be empty and b the whole cube.
		cube.Split(new Vector3(0.6f, 0f, 0f), Vector3.right, true, out a, out b);
		Assert.True(a.IsEmpty);
		Assert.Equal(1f, Closed(b), 4);
		// A piece of radius 0.2 comes out as an octagonal prism through the cube's depth.
		Vector3 c = new Vector3(0.1f, -0.1f, 0f);
		cube.Piece(c, 0.2f, out a, out b);
		// A regular octagon with apothem 0.2 has area 8 * 0.2^2 * tan(pi/8), about 0.1325; the
		// prism runs the cube's full depth of 1, so its volume is the same number. No vertex may
		// lie further than the octagon's circumradius 0.2 / cos(pi/8), about 0.2165, from c.
		float oct = 8f * 0.04f * Mathf.Tan(Mathf.PI / 8f);
		Assert.All(a.GetMesh().vertices, v => Assert.True(new Vector2(v.x - c.x, v.y - c.y).magnitude < 0.2f / Mathf.Cos(Mathf.PI / 8f) + 1e-4f));
		Assert.Equal(oct, Closed(a), 4);
		Assert.Equal(1f - oct, Closed(b), 4);
	}

	/// <summary>
	/// Fifty equal FRYING steps totalling times * FryedThreshold: 0 leaves the food raw, 1 reaches
	/// the threshold exactly, 1.5 and 2 pass it. Requires an EumsikJojulja instance for the
	/// threshold.
	/// </summary>
	static EumsikGakChae Fried(EumsikBoksa bp, float times)
	{
		var f = new EumsikGakChae(bp, 1, true);
		for (int i = 0; i < 50; i++)
			f.RootApplyToolEffect(times * Singleton<EumsikJojulja>.Instance.FryedThreshold / 50f, GiguHyogwa.FRYING);
		return f;
	}

	[Fact]
	public void Rules_CookingSpiceAndSubFoodsSetTheCharactersReaction()
	{
		Host.Reset();
		new GameObject("food").AddComponent<EumsikJojulja>();
		var go = new GameObject("character");
		go.SetActive(false);
		var judy = go.AddComponent<JuingongJojulja>();
		judy.FoodEvaluation = new JuingongEumsikPyungga();
		var bp = new GameObject("bp").AddComponent<EumsikBoksa>();
		Assert.Equal(EumsikGop.NEUTRAL, judy.EvaluateFood(Fried(bp, 0f), true));
		Assert.Equal(EumsikGop.DISLIKE, judy.EvaluateFood(Fried(bp, 1.5f), true));
		Assert.Equal(EumsikGop.IGNORE, judy.EvaluateFood(Fried(bp, 2f), true));
		// A raw plate with a done food on it: the mean counts only when asked.
		EumsikGakChae plate = Fried(bp, 0f), done = Fried(bp, 1f);
		plate.subFoodInstances.Add(done);
		Assert.Equal(EumsikGop.NEUTRAL, judy.EvaluateFood(plate, true));
		Assert.Equal(EumsikGop.LIKE, judy.EvaluateFood(plate, false));
		// The strongest spice over the limit, the sub-foods' included, names the reaction.
		plate.RootAddSpiceTaste(SpiceTaste.SALTY, 12f);
		plate.RootAddSpiceTaste(SpiceTaste.SOY, 40f);
		Assert.Equal(EumsikGop.SALTY, judy.EvaluateFood(plate, true));
		done.RootAddSpiceTaste(SpiceTaste.SOUR, 15f);
		Assert.Equal(EumsikGop.SOUR, judy.EvaluateFood(plate, true));
	}

	[Fact]
	public void Rules_CharacterStarvesOnlyAfterADayAway()
	{
		Host.Reset();
		new GameObject("data").AddComponent<DataJaryo>();
		DataJaryo data = Singleton<DataJaryo>.Instance;
		data.isStarving = true;
		// Called before any SaveLastTime in this test, CalcOpenTime must leave isStarving false.
		data.CalcOpenTime();
		Assert.False(data.isStarving);
		data.SaveLastTime();
		long saved = long.Parse(PlayerPrefs.GetString("LastTime"));
		foreach (int hours in new[] { 0, 23, 25 })
		{
			// Rewinds the saved tick count by 0, 23 and 25 hours, one hour being 36,000,000,000
			// ticks; isStarving must be true exactly when those hours exceed StarvingHours.
			PlayerPrefs.SetString("LastTime", (saved - TimeSpan.FromHours(hours).Ticks).ToString());
			data.CalcOpenTime();
			Assert.Equal(hours > data.StarvingHours, data.isStarving);
		}
	}
}
