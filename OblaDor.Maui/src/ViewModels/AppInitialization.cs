/*
 * Declares a delegate type for handlers that receive an EventArgs argument and return nothing.
 */
using System;

namespace OblaDor.Maui.ViewModels;

public delegate void AppInitializedEvent(EventArgs args);
