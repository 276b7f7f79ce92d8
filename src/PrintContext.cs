/*
 * A minimal game context that logs each lifecycle call with its name to the Unity console. It then
 * invokes the given callback with itself at once, so every transition completes synchronously.
 */
using JALVEDOR.GameContext;
using System;
using UnityEngine;

public class PrintContext : IGameContext
{
    private string contextName;

    public PrintContext(string name)
    {
        contextName = name;
    }
    
    public void Start(Action<IGameContext> pCallback)
    {
        Debug.Log("Context " + contextName + " started!");
        pCallback(this);
    }

    public void Finish(Action<IGameContext> pCallback)
    {
        Debug.Log("Context " + contextName + " finished!");
        pCallback(this);
    }

    public void Activate(Action<IGameContext> pCallback)
    {
        Debug.Log("Context " + contextName + " activated!");
        pCallback(this);
    }

    public void Deactivate(Action<IGameContext> pCallback)
    {
        Debug.Log("Context " + contextName + " deactivated!");
        pCallback(this);
    }
}
