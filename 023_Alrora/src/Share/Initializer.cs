using Alrora.Core;
using Alrora.Core.HL7;
using Alrora.Share.Logger;
using Ninject;
using System;
using System.Xml;
using System.Xml.Linq;

namespace Alrora.Share
{
	/// <summary>
	/// Initializer class that initializes generic and common interfaces.
	/// </summary>
	public static class Initializer
	{
		/// <summary>
		/// Static fields initialize before Initialize can run, so the kernel and this logger exist
		/// even when the first call comes from an accessor below.
		/// </summary>
		private static readonly ILogger s_logger = LogManager.GetLogger( "Initializer" );
		private static bool s_AssignedOnUnhandledException = false;
		private static readonly IKernel s_kernel = new StandardKernel();

		/// <summary>
		/// Initializes the supplied service provider based on configuration and commonly used interfaces.
		/// </summary>
		public static void Initialize()
		{
			// The flag is set before any binding, so later calls, including those made by the
			// accessors below, skip this block.
			if( !s_AssignedOnUnhandledException )
			{
				s_AssignedOnUnhandledException = true;

				// The handler is attached first so failures in the remaining setup steps are still
				// logged.
				AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;

				AssemblyResolver.Initialize();

				s_kernel.Bind<ISerializationProvider>().To<JsonConfigurationSerializer>().InSingletonScope();
				s_kernel.Bind<IExpressionEvaluatorProvider>().To<ExpressionProvider>().InSingletonScope();

				// ToConstant binds the existing global instance, so resolved providers and the
				// registrations below share one factory.
				s_kernel.Bind<IMessageFactoryProvider>().ToConstant( MessageFactory.GlobalInstance );

				// The service locator is created only after the three bindings above exist.
				ServiceProvider.Initialize( new ServiceLocator( s_kernel ) );

				MessageFactory.GlobalInstance.RegisterType( typeof( HL7Message ), new HL7MessageFactory() );
				MessageFactory.GlobalInstance.RegisterType( typeof( string ), new StringMessageFactory() );
				MessageFactory.GlobalInstance.RegisterType( typeof( XmlDocument ), new XmlDocumentMessageFactory() );
				MessageFactory.GlobalInstance.RegisterType( typeof( XDocument ), new XDocumentMessageFactory() );
				MessageFactory.GlobalInstance.RegisterType( typeof( KeyValueMessage ), null );
			}
		}

		/// <summary>
		/// Logs unhandled AppDomain exceptions.
		/// </summary>
		private static void OnUnhandledException( object sender, UnhandledExceptionEventArgs e )
		{
			// Filter OperationCanceledException and all inherited exceptions: all implementations derived from that type are used in routine behaviour
			// and not exceptional behaviour.
			//
			if( e.ExceptionObject is OperationCanceledException )
				return;

			s_logger.ErrorFormat( 5148, "Unhandled exception for {0}, IsTerminting = {1}\n\n{2}", AppDomain.CurrentDomain.FriendlyName, e.IsTerminating, e.ExceptionObject );
		}

		/// <summary>
		/// NOTE: This function does not throw an exception but simply returns null if no provider is found.
		/// While this is not the recommended pattern it is required for a legacy consumer.
		/// </summary>
		public static T TryGetInstance<T>() where T : class
		{
			// Every accessor calls Initialize first, so callers never need to initialize
			// explicitly.
			Initialize();

			// Ninject's TryGet returns null instead of throwing when no binding matches.
			return s_kernel.TryGet<T>();
		}

		public static T GetInstance<T>() where T : class
		{
			Initialize();

			return s_kernel.Get<T>();
		}

		/// <summary>
		/// Bind adds a binding without removing earlier ones; registering the same T twice makes a
		/// later Get&lt;T&gt; fail with multiple matching bindings.
		/// </summary>
		public static void RegisterOnce<T>( T instance ) where T : class
		{
			Initialize();

			s_kernel.Bind<T>().ToConstant( instance );
		}

		/// <summary>
		/// Rebind removes all existing bindings for T before adding this one, so repeated calls
		/// replace the instance.
		/// </summary>
		public static void RegisterSingle<T>( T instance ) where T : class
		{
			Initialize();

			s_kernel.Rebind<T>().ToConstant( instance );
		}
	}
}
