/*
 * Extends IGameSparksTimer with an Update method that is passed a tick count.
 */
namespace GameSparks.Platforms
{
	public interface IControlledTimer : IGameSparksTimer
	{
		void Update(long ticks);
	}
}
