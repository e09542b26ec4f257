/*
 * An Exception subclass with the usual three constructors, which hand any message and inner
 * exception straight to the base class.
 */
using System;

namespace DorvaLin.Core.Framework.WebApp.Navigation
{
	public class InvalidWebAppNavigationException : Exception
	{
		public InvalidWebAppNavigationException()
		{
		}

		public InvalidWebAppNavigationException( string message ) : base( message )
		{
		}

		public InvalidWebAppNavigationException( string message, Exception innerException ) : base( message, innerException )
		{
		}
	}
}
