/*
 * Carries the results of several texture loads as two arrays that line up by index; the
 * constructor stores the given arrays themselves, so later changes to them show through.
 */
using UnityEngine;

namespace MideRel.Textures.Composites {
    /// <summary>
    /// A class for encapsulating texture load data.
    /// </summary>
    public class TexturesLoadData {
        #region Properties

        public bool[] DidLoad { get; private set; }
        public Texture2D[] Textures { get; private set; }

        #endregion Properties


        #region Constructors

        public TexturesLoadData(bool[] didLoad, Texture2D[] textures) {
            DidLoad = didLoad;
            Textures = textures;
        }

        #endregion Constructors
    }
}
