/*
 * Empty marker attribute for fields that carries no data of its own.
 */
using System;
using UnityEngine;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field, Inherited = true)]
	public class ReadOnlyInInspector : PropertyAttribute 
	{
	}
}
