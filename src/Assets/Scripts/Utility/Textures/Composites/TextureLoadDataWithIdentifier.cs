/*
 * Holds one texture load result together with a caller-supplied object of any type and the success
 * flag; the constructor fixes all three values, and none can be changed afterwards.
 */
using UnityEngine;

namespace MideRel.Textures.Composites {
    /// <summary>
    /// A class for encapsulating texture load data.
    /// </summary>
    public class TextureLoadDataWithIdentifier {
        #region Properties

        public object Identifier { get; private set; }
        public bool DidLoad { get; private set; }
        public Texture2D Texture { get; private set; }

        #endregion Properties


        #region Constructors

        public TextureLoadDataWithIdentifier(object identifier, bool didLoad, Texture2D texture) {
            Identifier = identifier;
            DidLoad = didLoad;
            Texture = texture;
        }

        #endregion Constructors
    }
}
