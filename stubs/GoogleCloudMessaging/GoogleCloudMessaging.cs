// Stand-in for Prime31's Google Cloud Messaging plug-in (push notifications on Android). Google's push
// service can't be had here: registration succeeds, as on a device, with a fresh token that no server
// knows, and no notification ever arrives.
using System;
using System.Collections.Generic;

public static class GoogleCloudMessagingManager
{
	public static event Action<string> registrationSucceededEvent;
	public static event Action<string> registrationFailedEvent;
	public static event Action<Dictionary<string, object>> notificationReceivedEvent;

	internal static void RegistrationSucceeded(string token)
	{
		if (registrationSucceededEvent != null) registrationSucceededEvent(token);
	}
}

public static class GoogleCloudMessaging
{
	public static void checkForNotifications()
	{
	}

	public static void register(string senderId)
	{
		GoogleCloudMessagingManager.RegistrationSucceeded(Guid.NewGuid().ToString("N"));
	}

	public static void unRegister()
	{
	}

	public static void cancelAll()
	{
	}
}
