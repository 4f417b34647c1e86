/*
 * Declares one parameterless Reset method for implementing types to provide.
 */
namespace Nap.NapECS
{
	public interface IResetable
	{
		void Reset();
	}
}
