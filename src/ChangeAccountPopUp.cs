/*
 * Declares an OptionPopUp subclass with no members of its own, so all of its behaviour comes from
 * the base.
 */
using UnityEngine;
using Evmevan;

public class ChangeAccountPopUp : OptionPopUp
{
}
