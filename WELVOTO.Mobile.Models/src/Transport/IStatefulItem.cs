/*
 * Marks items identified by a Guid Id, which the AddOrReplace extension matches on.
 */
using System;

namespace WELVOTO.Mobile.Models.Transport
{
    public interface IStatefulItem 
    {
        Guid Id { get; set; }
    }
}
