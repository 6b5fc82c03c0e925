/*
 * Resolves services from the Ninject kernel supplied at construction.
 */
using Alrora.Core;
using Ninject;

namespace Alrora.Share
{
	public class ServiceLocator : IServiceLocator
	{
		private readonly IKernel container;

		public ServiceLocator(IKernel container)
		{
			this.container = container;
		}

		public T GetInstance<T>() where T : class
		{
			// TryGet returns null when resolution fails.
			return container.TryGet<T>();
		}
	}
}
