/*
 * Declares the members that every database record shares: its Id, the IdCat of its table, texts,
 * Flags, state flags, rating, layer, times, links, and a Clone property that yields another IMark.
 */
using System;

namespace LanraVia.Db
{
    /// <summary>
    /// A record of a database: waypoint, route, track, categorie, map, file, folder...
    /// </summary>
    public interface IMark
    {
        int Id { get; set; }
        int IdCat { get; set; }
        string Name { get; set; }
        string Info { get; set; }
        string Source { get; set; }
        string Summary { get; set; }
        int Flags { get; set; }
        bool Deleted { get; set; }
        bool Visible { get; set; }
        bool Selected { get; set; }
        int Rating { get; set; }
        int Layer { get; set; }
        DateTime Modified { get; set; }
        DateTime Created { get; set; }
        Links Links { get; set; }
        DateTime DatetimeLocal { get; }
        /// <summary>
        /// Clone is a property, not a method; CalpointEx reads it as Mark.Clone and casts the
        /// result with as Waypoint.
        /// </summary>
        IMark Clone { get; }
    }
}
