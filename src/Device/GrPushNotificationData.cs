/*
 * Carries one push notification record; a new instance starts valid, stamped with the local time,
 * with its type set to invalid until assigned.
 */
using System;
using LitJson;
using static PushNotification;

public class GrPushNotificationData
{
	public bool valid;
	public DateTime currentTime;
	public GrPushNotificationManager.NotificationType notificationType;
	public PushNotificationData data;
	public GrPushNotificationData() {
		valid = true;
		currentTime = DateTime.Now;
		notificationType = GrPushNotificationManager.NotificationType.invalid;
	}
}
