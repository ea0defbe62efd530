/*
 * States of save-file access: ready, or still seeking a device or container.
 */
namespace Dalvaria.Savefiles {
	public enum SaveFileProgress {
		Ready,
		SeekingDevice,
		SeekingContainer,
	}
}
