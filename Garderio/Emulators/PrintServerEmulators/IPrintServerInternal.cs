using System;

namespace Garderio.Emulators.PrintServerEmulators
{
	// The Internal interfaces join the Private and Public halves of each print server part.
	public interface ICommandConnectionPublic {}
	public interface IPrintServerSessionPublic {}
	public interface IDataConnectionManagerPublic {}
	public interface ISessionQueuePublic {}

	internal interface IPrintServerInternal : IPrintServerPrivate, IPrintServerPublic {}
	internal interface IPrintServerSessionInternal : IPrintServerSessionPrivate, IPrintServerSessionPublic {}
	internal interface IDataConnectionInternal : IDataConnectionPrivate {}
	internal interface ICommandConnectionInternal : ICommandConnectionPrivate, ICommandConnectionPublic {}
	internal interface ICommandConnectionManagerInternal : ICommandConnectionManagerPrivate {}
	internal interface IDataConnectionManagerInternal : IDataConnectionManagerPrivate, IDataConnectionManagerPublic {}
	internal interface ISessionQueueInternal : ISessionQueuePrivate, ISessionQueuePublic {}
	internal interface IRawConnectionInternal : IRawConnectionPrivate {}
	internal interface IRawConnectionManagerInternal : IRawConnectionManagerPrivate {}
}
