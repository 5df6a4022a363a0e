/*
 * Handler signature that receives a LeavingMarketEventArgs argument and returns nothing.
 */
namespace OblaDor.Maui.Application.Common;

public delegate void LeavingMarketEvent(LeavingMarketEventArgs args);
