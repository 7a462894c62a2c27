/*
 * Whether a session is connected or disconnected.
 */
using System;

namespace NativeBindings {
	public enum SessionStatus {
		Disconnected = 0,
		Connected = 1,
	}
}
