/*
 * Declares a disposable context contract that adds no members of its own.
 */
using System;

namespace BradaLix.API.Interfaces
{
    public interface IContext : IDisposable
    {
    }
}
