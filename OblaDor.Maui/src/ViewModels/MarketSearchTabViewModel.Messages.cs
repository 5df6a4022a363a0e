/*
 * A CommunityToolkit message type whose only payload is a showroom id string.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace OblaDor.Maui.ViewModels;

public sealed class ShowroomAddedRemovedToPlanMessage : ValueChangedMessage<string>
{
    /// <summary>
    /// The base constructor exposes the id as the inherited Value property.
    /// </summary>
    public ShowroomAddedRemovedToPlanMessage(string showroomId) : base(showroomId) { }
}
