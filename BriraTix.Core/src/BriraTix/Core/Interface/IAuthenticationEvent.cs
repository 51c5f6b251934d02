/*
 * Model-base record of an authentication, with an integer role and a user name.
 */
namespace BriraTix.Core.Interface;

public interface IAuthenticationEvent : IModelBase
{
    int Role { get; set; }
    string UserName { get; set; }
}
