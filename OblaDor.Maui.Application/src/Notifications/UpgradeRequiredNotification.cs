/*
 * Immutable MediatR notification carrying upgrade details; version, message and store link may be
 * null.
 */
using MediatR;

namespace OblaDor.Maui.Application.Notifications;

public sealed record UpgradeRequiredNotification(
    bool IsMandatory,
    string? MinVersion,
    string? Message,
    string? StoreUrl) : INotification;
