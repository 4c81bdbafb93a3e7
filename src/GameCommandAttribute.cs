/*
 * Marks a GameFunctions method that script lines may call by name.
 */
using System;

[AttributeUsage(AttributeTargets.Method)]
public class GameCommandAttribute : Attribute
{
}
