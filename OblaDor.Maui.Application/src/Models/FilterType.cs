/*
 * Three filter kinds, one of them a single boolean.
 */
namespace OblaDor.Maui.Application.Models;


public enum FilterType
{
    FirstTwo,
    LastTwo,
    SingleBoolean
}
