/*
 * Checks, outside any scene, the cube spawner and kill zone on a reset engine host, then the iOS
 * ad utility that turns an AdRequest into a native request handle. The first test builds its
 * objects by hand, runs simulated time and checks the spawned copies and the log; the second calls
 * the utility by reflection and reads the recorded native request back through Externs before
 * releasing it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GoogleMobileAds.Api;
using GoogleMobileAds.iOS;
using UnityEngine;
using Xunit;

// The scripts that serve no scene: the cube spawner and kill zone, the iOS ad request builder.
public class CubeAdTests
{
	[Fact]
	public void TheSpawnerCopiesItsPrefabEveryIntervalAndTheKillZoneDestroysWhatEntersIt()
	{
		EngineHost.Reset();
		GameObject prefab = EngineHost.CreatePrefab("cube");
		prefab.tag = "Cube";
		prefab.AddComponent<BoxCollider>();
		var spawner = new GameObject("spawner").AddComponent<CubeSpawner>();
		spawner.transform.position = new Vector3(3, 4, 5);
		spawner.CubePrefab = prefab.transform;
		spawner.Interval = 0.5f;
		// A second spawner with no prefab set must still leave the log empty.
		new GameObject("empty spawner").AddComponent<CubeSpawner>();

		// Two simulated seconds at a 0.5 interval are expected to yield three copies, all at the
		// spawner's position but each with its own rotation.
		EngineHost.RunSeconds(2);
		GameObject[] cubes = GameObject.FindGameObjectsWithTag("Cube");
		Assert.Equal(3, cubes.Length);
		Assert.All(cubes, c => Assert.True(c.transform.position == new Vector3(3, 4, 5)));
		Assert.Equal(3, cubes.Select(c => c.transform.rotation).Select(r => (r.x, r.y, r.z, r.w)).Distinct().Count());
		Assert.Empty(EngineHost.Log);

		GameObject zone = new GameObject("killZone");
		zone.AddComponent<BoxCollider>();
		zone.AddComponent<CubeKiller>();
		// The trigger arrives by SendMessage; since Destroy only queues the object, one frame runs
		// before the checks, and the engine's null rule makes the destroyed cube compare equal to
		// null.
		zone.SendMessage("OnTriggerEnter", cubes[0].GetComponent<Collider>());
		EngineHost.Frame();
		Assert.True(cubes[0] == null);
		Assert.True(cubes[1] != null && zone != null);
	}

	[Fact]
	public void AnAdRequestIsBuiltIntoTheNativeRequest()
	{
		// Utils is looked up by name in the game's assembly, and its static BuildAdRequest is
		// invoked with no target.
		var build = typeof(CubeSpawner).Assembly.GetType("GoogleMobileAds.iOS.Utils").GetMethod("BuildAdRequest");
		var request = new AdRequest { Birthday = new DateTime(1990, 7, 14), TagForChildDirectedTreatment = true };
		request.Keywords.Add("puzzle");
		request.TestDevices.Add("device-1");
		request.Extras["color_bg"] = "000000";
		// The returned pointer is a handle Externs reads back; the test releases it at the end.
		var handle = (IntPtr)build.Invoke(null, new object[] { request });
		NativeRequest built = Externs.GetRequest(handle);
		Assert.Equal(new[] { "puzzle" }, built.Keywords);
		Assert.Equal(new[] { "device-1" }, built.TestDevices);
		Assert.Equal(new Dictionary<string, string> { { "color_bg", "000000" } }, built.Extras);
		Assert.Equal(new[] { 1990, 7, 14 }, built.Birthday);
		// Gender was never set on the request, so the native request carries none.
		Assert.Null(built.Gender);
		Assert.Equal(true, built.ChildDirected);
		Assert.Equal("unity-3.0.5", built.RequestAgent);
		Externs.Release(handle);
	}
}
