/*
 * Pairs a texture with a flag saying whether loading succeeded; both are set once in the
 * constructor and are read-only afterwards, so a failed load can still carry a fallback texture.
 */
using UnityEngine;

namespace MideRel.Textures.Composites {
    /// <summary>
    /// A class for encapsulating texture load data.
    /// </summary>
    public class TextureLoadData {
        #region Properties

        public bool DidLoad { get; private set; }
        public Texture2D Texture { get; private set; }

        #endregion Properties


        #region Constructors

        public TextureLoadData(bool didLoad, Texture2D texture) {
            DidLoad = didLoad;
            Texture = texture;
        }

        #endregion Constructors
    }
}
