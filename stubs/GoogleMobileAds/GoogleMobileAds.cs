// Stand-in for the Google Mobile Ads plug-in: the ad request's fields and the iOS externs, which keep what is put into a managed request handle.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace GoogleMobileAds.Api
{
	public enum Gender { Unknown, Male, Female }

	public class AdRequest
	{
		public List<string> TestDevices { get; set; } = new List<string>();
		public HashSet<string> Keywords { get; set; } = new HashSet<string>();
		public DateTime? Birthday { get; set; }
		public Gender? Gender { get; set; }
		public bool? TagForChildDirectedTreatment { get; set; }
		public Dictionary<string, string> Extras { get; set; } = new Dictionary<string, string>();
	}
}

namespace GoogleMobileAds.iOS
{
	// What the native side would have received for one request.
	public class NativeRequest
	{
		public List<string> Keywords = new List<string>();
		public List<string> TestDevices = new List<string>();
		public int[] Birthday;
		public int? Gender;
		public bool? ChildDirected;
		public Dictionary<string, string> Extras = new Dictionary<string, string>();
		public string RequestAgent;
	}

	public static class Externs
	{
		static NativeRequest Get(IntPtr request) => (NativeRequest)GCHandle.FromIntPtr(request).Target;

		// host-facing: the request behind a handle, and its release
		public static NativeRequest GetRequest(IntPtr request) => Get(request);
		public static void Release(IntPtr request) { GCHandle.FromIntPtr(request).Free(); }

		/// <summary>
		/// Unlike the plug-in's native externs, which pass the request to the iOS SDK, this stub
		/// only records each value on a managed object that a GCHandle keeps alive until Release.
		/// </summary>
		public static IntPtr GADUCreateRequest() => GCHandle.ToIntPtr(GCHandle.Alloc(new NativeRequest()));
		public static void GADUAddKeyword(IntPtr request, string keyword) { Get(request).Keywords.Add(keyword); }
		public static void GADUAddTestDevice(IntPtr request, string deviceId) { Get(request).TestDevices.Add(deviceId); }
		public static void GADUSetBirthday(IntPtr request, int year, int month, int day) { Get(request).Birthday = new[] { year, month, day }; }
		public static void GADUSetGender(IntPtr request, int genderCode) { Get(request).Gender = genderCode; }
		public static void GADUTagForChildDirectedTreatment(IntPtr request, bool childDirectedTreatment) { Get(request).ChildDirected = childDirectedTreatment; }
		public static void GADUSetExtra(IntPtr request, string key, string value) { Get(request).Extras[key] = value; }
		public static void GADUSetRequestAgent(IntPtr request, string requestAgent) { Get(request).RequestAgent = requestAgent; }
	}
}
