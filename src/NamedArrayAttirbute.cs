/*
 * Property attribute that carries one readonly name string for a property drawer to read.
 */
using UnityEngine;

public class NamedArrayAttirbute : PropertyAttribute
{
    public readonly string name;

    public NamedArrayAttirbute(string name) { this.name = name; }
}
