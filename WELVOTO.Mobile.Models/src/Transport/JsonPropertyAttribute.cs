/*
 * Declares an empty internal attribute that carries no data.
 */
using System;

namespace WELVOTO.Mobile.Models.Transport
{
    internal class JsonPropertyAttribute : Attribute 
    {
    }
}
