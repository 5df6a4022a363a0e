/*
 * Implemented by grouped lists and by their members alike, each exposing GetGroupHashCode.
 */
namespace OblaDor.Maui.Application.Interfaces.Collections;

public interface IGroupable
{
    int GetGroupHashCode();
}
