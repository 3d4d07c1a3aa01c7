/*
 * Push registration; the bool from Registrar decides whether the client id is sent to the server.
 */
namespace LanbeVik
{
	public interface IPushNotification
	{
		bool Registrar();
	}
}
