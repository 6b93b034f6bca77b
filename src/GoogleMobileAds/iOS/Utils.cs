/*
 * Converts a managed AdRequest into a native iOS request handle by creating an empty native
 * request and copying each field onto it through Externs calls, then returns that handle to the
 * caller.
 */
using System;
using System.Collections.Generic;
using GoogleMobileAds.Api;

namespace GoogleMobileAds.iOS {
	internal class Utils {
		public static IntPtr BuildAdRequest(AdRequest request) {
			IntPtr requestPtr = Externs.GADUCreateRequest();
			foreach (string keyword in request.Keywords) {
				Externs.GADUAddKeyword(requestPtr, keyword);
			}
			foreach (string deviceId in request.TestDevices) {
				Externs.GADUAddTestDevice(requestPtr, deviceId);
			}
			// Optional fields are passed only when set, so an unset birthday, gender or
			// child-directed tag leaves the native request's own default.
			if (request.Birthday.HasValue) {
				DateTime birthday = request.Birthday.GetValueOrDefault();
				Externs.GADUSetBirthday(requestPtr, birthday.Year, birthday.Month, birthday.Day);
			}
			if (request.Gender.HasValue) {
				Externs.GADUSetGender(requestPtr, (int)request.Gender.GetValueOrDefault());
			}
			if (request.TagForChildDirectedTreatment.HasValue) {
				Externs.GADUTagForChildDirectedTreatment(requestPtr, request.TagForChildDirectedTreatment.GetValueOrDefault());
			}
			foreach (KeyValuePair<string, string> entry in request.Extras) {
				Externs.GADUSetExtra(requestPtr, entry.Key, entry.Value);
			}
			// Every request gets the same fixed agent string.
			Externs.GADUSetRequestAgent(requestPtr, "unity-3.0.5");
			return requestPtr;
		}
	}
}
