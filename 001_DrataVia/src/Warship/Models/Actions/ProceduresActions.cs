/*
 * Procedures node of the action tree. It adds no actions of its own beyond ActionNode's naming and
 * routing.
 */
using Common.Models.Data;
using DrataVia;

namespace Warship.Models.Actions
{
    public class ProceduresActions : ActionNode
    {
        public ProceduresActions()
        {
        }
    }
}
