/*
 * Runs one realtime edit session at a time for a character, holding whichever modifier is active.
 * Each Begin method applies and cleans any earlier modifier, builds a new one, calls Cache on it
 * and stores it. ModifyUnified then forwards per-frame edits to the active modifier, chosen by its
 * exact runtime type. The End methods apply, clean and clear the modifier, and EndUnified also
 * recombines the owner's data.
 */
using UnityEngine;
using System.Collections.Generic;

namespace HDAvatarEditer
{
    public class RealtimeModifierManager
    {
        /// <summary>
        /// Holds both bone offsets and mesh-delta entries. BeginUnified picks a modifier kind from
        /// which lists are filled, and ModifyUnified reads only the part that the active kind uses.
        /// </summary>
        public struct ModifyUnifiedData
        {
            public List<RealtimeModifierAdjustBone.ModifiedBoneOffset> BoneOffset;
            public List<RealtimeModifyUnified.ModifiedMeshDeltaData> MeshDelta;
        }

        /// <summary>
        /// Null when no session is open. The typed properties below cast this with as, so each one
        /// returns null unless the active modifier is exactly that kind.
        /// </summary>
        private IRealtimeModifier Modifier = null;

        public RealtimeModifierManager(CharacterBase InOwner)
        {
            Owner = InOwner;
        }

        public CharacterBase Owner
        {
            get; private set;
        }

        public RealtimeModifierAdjustBone AdjustBoneModifier
        {
            get { return Modifier as RealtimeModifierAdjustBone; }
        }

        public RealtimeModifierMeshDelta MeshDeltaModifier
        {
            get { return Modifier as RealtimeModifierMeshDelta; }
        }


        public RealtimeModifyUnified UnifiedModifier
        {
            get { return Modifier as RealtimeModifyUnified; }
        }

        public void BeginAdjustBone(List<RealtimeModifierAdjustBone.ModifiedBoneOffset> offsets)
        {
            // The earlier modifier is committed, not discarded, so switching session kinds keeps
            // edits already made.
            if (Modifier != null)
            {
                Modifier.Apply();
                Modifier.Clean();
            }
                
            var modfier = new RealtimeModifierAdjustBone(this, offsets);
            // Every Begin path calls Cache on the new modifier before storing it as the active
            // one.
            modfier.Cache();
            Modifier = modfier;
        }

        public void ModifyUnified(ModifyUnifiedData Indata)
        {
            if (Modifier == null)
                return ;

            // Types are compared with ==, so a subclass of one of these kinds matches no branch
            // and the call does nothing.
            var type = Modifier.GetType();
            if (type == typeof(RealtimeModifierAdjustBone))
            {
                AdjustBoneModifier.ModifyBone(Indata.BoneOffset);
            }
            else if (type == typeof(RealtimeModifierMeshDelta))
            {
                // Weights are clamped to [-1, 1] and passed by position, not by ID. For example,
                // 1.5, -0.2 and -3 become 1, -0.2 and -1.
                List<float> canculateWeights = new List<float>();
                foreach (var item in Indata.MeshDelta)
                {
                    canculateWeights.Add(Mathf.Clamp(item.Weight,-1,1));
                }

                MeshDeltaModifier.ModifyDeltaWeight(canculateWeights.ToArray());
            }
            else if (type == typeof(RealtimeModifyUnified))
            {
                // The unified modifier gets the whole struct, with no clamping done here.
                UnifiedModifier.UpdateWeight(Indata);
            }
        }

        public void BeginUnified(ModifyUnifiedData InModifiedMeshDeltaDatas)
        {
            if (Modifier != null)
            {
                Modifier.Apply();
                Modifier.Clean();
            }

            // A default struct means both lists are null. This check runs only after the earlier
            // modifier has already been applied and cleaned.
            if (InModifiedMeshDeltaDatas.Equals(default(ModifyUnifiedData)))
            {
                UnityEngine.Debug.LogWarning("the data is null!");
                return;
            }
                

            // With no mesh deltas, the plain bone modifier is used, as in BeginAdjustBone. If both
            // lists are empty but not null, this branch is taken with an empty bone list.
            if (InModifiedMeshDeltaDatas.MeshDelta == null || InModifiedMeshDeltaDatas.MeshDelta.Count == 0)
            {
                var newMdifier = new RealtimeModifierAdjustBone(this, InModifiedMeshDeltaDatas.BoneOffset);
                newMdifier.Cache();
                Modifier = newMdifier;
                return;
            }

            // IDs and starting weights are copied into parallel arrays, so index i in each array
            // belongs to the same entry.
            if (InModifiedMeshDeltaDatas.BoneOffset == null || InModifiedMeshDeltaDatas.BoneOffset.Count == 0)
            {
                List<string> meshDeltaIDs = new List<string>();
                List<float> cacheWeight = new List<float>();
                foreach (var item in InModifiedMeshDeltaDatas.MeshDelta)
                {
                    meshDeltaIDs.Add(item.MeshDeltaID);
                    cacheWeight.Add(item.Weight);
                }

                var newMdifier = new RealtimeModifierMeshDelta()
                {
                    MeshDeltaIDs = meshDeltaIDs.ToArray()
                   ,OwnerManager = this
                    ,CacheDeltaWeights = cacheWeight.ToArray()
                };

                newMdifier.Cache();
                Modifier = newMdifier;
                return;
            }

            // When both lists are filled, each bone offset is copied field by field into the
            // unified modifier's own type. The adjust type is converted by its numeric value.
            List<RealtimeModifyUnified.ModifiedBoneOffset> adjustBoneDatas = new List<RealtimeModifyUnified.ModifiedBoneOffset>();
            foreach (var item in InModifiedMeshDeltaDatas.BoneOffset)
            {
                var data = new RealtimeModifyUnified.ModifiedBoneOffset()
                {
                    BoneName = item.BoneName
                   ,LocalPositionOffset = item.LocalPositionOffset
                   ,LocalRotationOffset = item.LocalRotationOffset
                   ,LocalScaleOffset = item.LocalScaleOffset
                   ,type = (RealtimeModifyUnified.AdjustType)item.type
                };

                adjustBoneDatas.Add(data);
            }

            // Only the mesh-delta IDs go to the unified modifier here. Their weights are not
            // cached, unlike in the mesh-delta-only branch.
            List<string> newMeshNames = new List<string>();
            foreach (var item in InModifiedMeshDeltaDatas.MeshDelta)
            {

                newMeshNames.Add(item.MeshDeltaID);
            }

            var newUnified = new RealtimeModifyUnified()
            {
                  MeshDeltaIDs = newMeshNames.ToArray()
                ,BoneOffsets = adjustBoneDatas
                ,OwnerManager = this
            };

            newUnified.Cache();
            Modifier = newUnified;
        }

        /// <summary>
        /// Apart from EndAdjustBone and EndMeshDelta, this also calls CombineDatas with the owner's
        /// CharacterStyle. It does nothing at all when no modifier is active.
        /// </summary>
        public void EndUnified()
        {
            if (Modifier != null)
            {
                Modifier.Apply();
                Modifier.Clean();
                Owner.Data.CombineDatas(Owner.CharacterStyle);
                Modifier = null;
            }
        }

        public void EndAdjustBone()
        {
            if (Modifier != null)
            {
                Modifier.Apply();
                Modifier.Clean();
                Modifier = null;
            }
        }


        /// <summary>
        /// CacheDeltaWeights is left unset here, unlike in the mesh-delta-only branch of
        /// BeginUnified.
        /// </summary>
        public void BeginMeshDelta(string[] InMeshDeltaIDs)
        {
            if (Modifier != null)
            {
                Modifier.Apply();
                Modifier.Clean();
            }

            var newModifier = new RealtimeModifierMeshDelta()
            {
                OwnerManager = this
                ,MeshDeltaIDs = InMeshDeltaIDs
            };
            newModifier.Cache();
            Modifier = newModifier ;
        }

        public void EndMeshDelta()
        {
            if (Modifier != null)
            {
                Modifier.Apply();
                Modifier.Clean();
                Modifier = null;
            }
        }
    }

    
}
