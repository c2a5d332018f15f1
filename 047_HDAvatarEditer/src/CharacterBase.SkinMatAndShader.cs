using System;

namespace HDAvatarEditer
{
    public partial class CharacterBase
    {
        /// <summary>
        /// Whether matName is one of the part's skin materials for the role's physique in the style
        /// config (names compared ignoring case, as the skin loaders do).
        /// </summary>
        public bool IsSkinMat(RoleStyleConfig config, string matName, string PartName)
        {
            var part = config.QueryPartDescriptor(PartName);
            if (!part.HasValue)
                return false;
            var skinmats = part.Value.QuerySkinMatInfo(info => info.RoleType == GetRolePhysique());
            if (!skinmats.HasValue || skinmats.Value.Skinmats == null)
                return false;
            return Array.Exists(skinmats.Value.Skinmats, m => matName.Equals(m.SkinMat, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Points the role's materials at the shaders of this player, found by name.
        /// </summary>
        protected void ChangeRoleShaderToLocal()
        {
            CharacterFactory.SetShader(gameObject);
        }
    }
}
