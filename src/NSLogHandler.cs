/*
 * LogHandler subclass whose Emit override branches on running outside the editor.
 */
using Telsatix.GameLibrary;
using UnityEngine;

public class NSLogHandler : LogHandler {
	#region LogHandler overrides
	protected override void Emit(LogRecord record) {
		if (!Application.isEditor) {
		}
	}
	#endregion
}
