/*
 * Numeric status codes for a room update, each with a fixed value.
 */
namespace Prime31
{
	public enum GPGRoomUpdateStatus
	{
		/// <summary>
		/// Implicitly zero, since it is the first member.
		/// </summary>
		STATUS_OK,
		STATUS_CLIENT_RECONNECT_REQUIRED = 2,
		STATUS_REAL_TIME_CONNECTION_FAILED = 7000,
		STATUS_MULTIPLAYER_DISABLED = 6003,
		STATUS_INTERNAL_ERROR = 1,
		STATUS_IOS_DOESNT_HAVE_THIS = 666
	}

}
