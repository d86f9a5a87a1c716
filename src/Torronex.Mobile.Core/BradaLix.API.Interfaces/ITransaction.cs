/*
 * Declares an empty transaction interface that carries no members.
 */
namespace BradaLix.API.Interfaces
{
    public interface ITransaction
    {
    }
}
