namespace Nap.NapECS
{
	/// <summary>
	/// Exposes Create(), which SingletonDisposable calls once on the instance it makes.
	/// </summary>
	public interface ICreatable
	{
		void Create();
	}
}
