/*
 * Lists the six value types a parameter can be declared as.
 */
using System;
using MelraLin;
using MelraLin.Utils;
using MelraLin.Kernel;

namespace MelraLin.Kernel
{
	public enum ParameterType { String, Int32, Boolean, DateTime, Single, Double }
}
