/*
 * Holds the signed-in user's role list. QuatetroRole wraps one RoleTypes value and orders larger
 * enum values first. QuatetroRoles is a plain list that allows duplicates, so callers check
 * hasRole before Add. Every mutator returns true.
 */
using BriraTix.Core.Interface;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BriraTix.Authentication.Model
{
    internal class QuatetroRole : IQuatetroRole, IComparable
    {
        public QuatetroRole(RoleTypes r)
        {
            role = r;
        }
        /// <summary>
        /// Larger enum values sort first: a role with value 2 compared with one of value 1 returns
        /// -1. Null compares as 1, and any other non-role object compares as 0.
        /// </summary>
        int IComparable.CompareTo(object obj)
        {
            if (obj == null) return 1;

            var otherRole = obj as QuatetroRole;
            if (otherRole != null && role > otherRole.role) return -1;
            if (otherRole != null && role < otherRole.role) return 1;
            return 0;
        }

        public RoleTypes role { get; set; }
    }

    public class QuatetroRoles : IQuatetroRoles
    {
        private readonly IList<QuatetroRole> _roles;

        public QuatetroRoles()
        {
            _roles = new List<QuatetroRole>();
        }


        public bool hasRole(RoleTypes role)
        {
            return _roles.Any(currentRole => currentRole.role.Equals(role));
        }

        public bool Add(RoleTypes role)
        {
            var sisRole = new QuatetroRole(role);
            _roles.Add(sisRole);
            return true;
        }

        public bool Remove(RoleTypes role)
        {
            for (int indx = 0; indx < _roles.Count; indx++)
            {
                if (role.Equals(_roles[indx].role))
                {
                    _roles.RemoveAt(indx);
                    // Stepping the index back after RemoveAt revisits the slot the next item
                    // shifted into, so adjacent duplicates are all removed.
                    indx--;
                }
            }
            return true;
        }

        public bool Clear()
        {
            _roles.Clear();
            return true;
        }

        public int Count()
        {
            return _roles.Count;
        }
    }
}
