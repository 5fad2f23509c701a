// Location (issue 11): the geo tracking the main screen starts finds the device by ipinfo (no GPS fix), then its address, places, elevation and weather.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

[Collection("backend")]
public class LocationTests : IDisposable
{
	public LocationTests()
	{
		Assert.True(App.Open(), App.Screen());
	}

	public void Dispose()
	{
		App.Close();
	}

	internal static void SetCity(string city)
	{
		Probe replies = Probe.Listen(EventName.JobResult);
		EventDispatcher.SendEvent(EventName.Request, "NodeJSAgent", "setSimpleUserInfo", "{\"username\":\"alice\",\"birthday\":\"1990-01-01 12:00:01\",\"country\":\"\",\"city\":\"" + city + "\",\"sex\":0,\"fullName\":\"alice\"}");
		Assert.True(Player.RunUntil(() => replies.Heard.Any(a => ((DC_Job)a[0]).method.name == "setSimpleUserInfo"), 10));
	}

	[Fact]
	public void GeoTrackFillsWhatTheDebugPanelShows()
	{
		App.Login("alice", "secret");
		Assert.True(App.WaitFor(() => App.IsOpen("Page_3D_BottomMenu"), 20), App.Screen());
		Location location = UnityEngine.Object.FindObjectOfType<Location>();
		// The login's geo tracking found no position: the ipinfo stand-in places alice in her town, which she has not given yet.
		Assert.True(location.Debugging);
		Assert.False(location.GeoInfo.Available);
		SetCity("Riverton");
		try
		{
			EventDispatcher.SendEvent(EventName.StartGeoTrack);
			Assert.True(Player.RunUntil(() => location.GeoInfo.Available && location.NearbyPlaces.Available && location.Elevation.Available && location.Weather.Available, 15));
			Assert.Equal("127.0.0.1", location.Localize.Ip);
			Assert.Equal(55.75, location.Localize.Latitude);
			Assert.Equal(37.62, location.Localize.Longitude);
			Assert.Equal("Riverton, North Province, Westland", location.GeoInfo.FullAddress);
			Assert.Equal("North Province", location.GeoInfo.State);
			Assert.Equal(5, location.NearbyPlaces.Places.Count);
			Assert.Equal("Riverton", location.Weather.Info.City.Name);
			// The inspector default units (the enum's first, Fahrenheit).
			Assert.Equal("imperial", location.Weather.Units);
		}
		finally
		{
			SetCity("");
		}
	}
}
