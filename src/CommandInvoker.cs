/*
 * Calls the [GameCommand] method of GameFunctions named by a script line, whatever the case of the
 * name. Each argument is converted to its parameter's type and missing optional parameters take
 * their defaults. An unknown name, arguments that don't fit, or a command that throws are logged,
 * so the story goes on.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

public class CommandInvoker
{
    private readonly GameFunctions _target;
    private readonly Dictionary<string, MethodInfo> _commands;

    public CommandInvoker(GameFunctions target)
    {
        _target = target;
        _commands = typeof(GameFunctions).GetMethods(BindingFlags.Public | BindingFlags.Instance)
            .Where(m => m.GetCustomAttribute<GameCommandAttribute>() != null)
            .ToDictionary(m => m.Name, StringComparer.OrdinalIgnoreCase);
    }

    public void Invoke(string name, object[] args)
    {
        if (!_commands.TryGetValue(name, out var method))
        {
            Debug.LogError($"Unknown command {name}");
            return;
        }

        var parameters = method.GetParameters();
        var callArgs = new object[parameters.Length];
        try
        {
            if (args.Length > parameters.Length)
                throw new ArgumentException($"{args.Length} arguments given, {parameters.Length} taken");
            for (int i = 0; i < parameters.Length; i++)
            {
                if (i < args.Length)
                    callArgs[i] = Convert.ChangeType(args[i], parameters[i].ParameterType, CultureInfo.InvariantCulture);
                else if (parameters[i].HasDefaultValue)
                    callArgs[i] = parameters[i].DefaultValue;
                else
                    throw new ArgumentException($"missing argument {parameters[i].Name}");
            }
        }
        catch (Exception ex) when (ex is ArgumentException || ex is FormatException || ex is InvalidCastException || ex is OverflowException)
        {
            Debug.LogError($"Command {name} can't take its arguments: {ex.Message}");
            return;
        }

        try
        {
            method.Invoke(_target, callArgs);
        }
        catch (TargetInvocationException ex)
        {
            Debug.LogException(ex.InnerException);
        }
    }
}
