/*
 * An Exception subclass that passes its message and an optional cause (null by default) straight
 * to the base constructor.
 */
using System;

namespace Belrofen.Reserva.Notifications.Data;

public class NotificationsDataException : Exception
{
    public NotificationsDataException(string message, Exception innerException = null) : base(message, innerException) { }
}
