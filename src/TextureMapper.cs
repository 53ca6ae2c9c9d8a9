using UnityEngine;

/// <summary>
/// Maps frame numbers of a sprite sheet, cut into horizontalCount x verticalCount cells, to UV
/// coordinates. Frames count left to right from the top row down, so on a 4x4 digit sheet frame 15
/// (the blank digit) is the bottom-right cell.
/// </summary>
public class TextureMapper {
	private int horizontalCount;
	private int verticalCount;

	/// <summary>
	/// UV width of one cell: 0.25 on a sheet four cells wide.
	/// </summary>
	public float width { get; private set; }
	/// <summary>
	/// UV height of one cell.
	/// </summary>
	public float height { get; private set; }

	public TextureMapper(int horizontalCount, int verticalCount) {
		this.horizontalCount = Mathf.Max(horizontalCount, 1);
		this.verticalCount = Mathf.Max(verticalCount, 1);
		width = 1f / this.horizontalCount;
		height = 1f / this.verticalCount;
	}

	/// <summary>
	/// UV origin (bottom-left corner) of the frame's cell. Frames past the last cell wrap around,
	/// because digits may be written before the sheet's counts are set.
	/// </summary>
	public Vector2 GetOffset(int frame) {
		int count = horizontalCount * verticalCount;
		frame = ((frame % count) + count) % count;
		int column = frame % horizontalCount;
		int row = frame / horizontalCount;
		return new Vector2(column * width, 1f - (row + 1) * height);
	}
}
