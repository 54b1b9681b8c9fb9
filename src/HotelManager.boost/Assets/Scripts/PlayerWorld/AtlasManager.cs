/*
 * Precomputes UV rectangles for flag and avatar images packed in grid atlases, and writes a chosen
 * rectangle into a mesh's UVs. Initialize must run before the getters, which read the two
 * dictionaries it fills. Out-of-range indices are clamped to the last entry.
 */
using System.Collections.Generic;
using MideRel.Textures;
using UnityEngine;

public class AtlasManager : JellySingleton<AtlasManager, AtlasManager>
{
    #region Flags
    public const int FLAG_AMOUNT = 20;
    private const int FLAG_COLUMNS = 4;
    private const int FLAG_ROWS = 5;

    #endregion

    #region Avatar
    /// <summary>
    /// 18 avatars on the same 4 by 5 grid leave two cells empty.
    /// </summary>
    public const int AVATAR_AMOUNT = 18;
    private const int AVATAR_COLUMNS = 4;
    private const int AVATAR_ROWS = 5;
    #endregion

    /// <summary>
    /// Size of one cell in UV units: a quarter wide and a fifth tall.
    /// </summary>
    private readonly Vector2 _flagTiling = new Vector2(1f / FLAG_COLUMNS, 1f / FLAG_ROWS);
    private readonly Vector2 _avatarTiling = new Vector2(1f / AVATAR_COLUMNS, 1f / AVATAR_ROWS);

    private readonly Dictionary<byte, Rect> _avatarRects = new Dictionary<byte, Rect>();

    private readonly Dictionary<byte, Rect> _flagRects = new Dictionary<byte, Rect>();

    public void Initialize()
    {
        for (byte i = 0; i < FLAG_AMOUNT; i++)
        {
            _flagRects[i] = CalculateFlagAtlasRect(i, FLAG_COLUMNS, _flagTiling);
        }

        for (byte i = 0; i < AVATAR_AMOUNT; i++)
        {
            _avatarRects[i] = CalculateAtlasRect(i, AVATAR_COLUMNS, _avatarTiling);
        }
    }

    public Rect GetAvatarRect(byte avatarIndex)
    {
        if (avatarIndex >= AVATAR_AMOUNT)
        {
            avatarIndex = AVATAR_AMOUNT - 1;
        }

        Rect uv;
        var found = _avatarRects.TryGetValue(avatarIndex, out uv);
        if (!found)
        {
            uv = _avatarRects[0];
        }

        return uv;
    }

    public Rect GetFlagRect(byte flagIndex)
    {
        if (flagIndex >= FLAG_AMOUNT)
        {
            return _flagRects[FLAG_AMOUNT - 1];
        }

        return _flagRects[flagIndex];
    }

    private Rect CalculateAtlasRect(byte itemIndex, int columns, Vector2 tiling)
    {
        // Index 5 gives num 6, y 1 and x 2, so the rect starts at left 0.25 and bottom 0.2. Rows
        // count up from the bottom of UV space.
        var num = itemIndex + 1;
        var y = num / columns;
        var x = num % columns;
        if (x == 0)
        {
            y--;
        }
        var left = tiling.x * (x - 1);
        var bottom = tiling.y * y;
        var flagPosition = new Rect(left, bottom, tiling.x, tiling.y);

        return flagPosition;
    }

    private Rect CalculateFlagAtlasRect(byte itemIndex, int columns, Vector2 tiling)
    {
        var rect = CalculateAtlasRect(itemIndex, columns, tiling);
        // Fix: To prevent black lines between country images.
        const float offset = 0.0035f;
        // Insetting 0.0035 on every side narrows a cell from 0.25 to 0.243 wide.
        rect.xMax -= offset;
        rect.yMax -= offset;
        rect.xMin += offset;
        rect.yMin += offset;

        return rect;
    }

    public void SetUV(GameObject gameObject, Rect uvRect, Mesh mesh)
    {
        Vector2[] uvList = null;

        var helper = gameObject.GetComponent<JBTextureAtlasMonoHelper>();
        if (helper == null)
        {
            var uvh = gameObject.gameObject.AddComponent<JBTextureAtlasMonoHelper>();
            uvh.SetUV();
            uvList = mesh.uv;
        }
        else
        {
            // An existing helper supplies OriginalUV as the source. Only the first call on an
            // object adds the helper and reads mesh.uv.
            uvList = helper.OriginalUV;
        }

        var uvs = new Vector2[uvList.Length];

        for (var i = 0; i < uvs.Length; i++)
        {
            var uv = uvList[i];
            // Maps 0..1 coordinates into the rectangle: u of 1 with x 0.25 and width 0.25 becomes
            // 0.5.
            uvs[i] = new Vector2(uv.x * uvRect.width + uvRect.x, uv.y * uvRect.height + uvRect.y);
        }

        mesh.uv = uvs;
    }

    public override void Init()
    {
    }
}
