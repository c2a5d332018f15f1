/*
 * Keeps timestamped character moves for networked movement. SetMoveFor stamps each
 * SavedMoveCharacter with AgentSystem's clock. The client side keeps moves in order in a list. It
 * finds a move by timestamp with GetSavedMoveIndex, and AckMove takes that index, -1 included, to
 * drop that move and every earlier one. The server side holds the last client timestamp and a
 * ClientAdjustment, and measures each new client step from that timestamp, capped by
 * MaxMoveDeltaTime.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using AgentSystem;

namespace ActionSystemCommon
{
    public class SavedMoveCharacter
    {
        public double TimeStamp;
        public float DeltaTime;
        public Vector3 StartLocation;
        public Vector3 StartVelocity;
        public Vector3 SavedLocation;
        public Vector3 SavedVelocity;
        public Vector3 Acceleration;

        public SavedMoveCharacter()
        {
            TimeStamp = 0;
            DeltaTime = 0;
            StartLocation = Vector3.zero;
            StartVelocity = Vector3.zero;
            SavedLocation = Vector3.zero;
            SavedVelocity = Vector3.zero;
            Acceleration = Vector3.zero;
        }

        public static double GetTimeStamp()
        {
            return AgentSystem.AgentSystem.GetTimeStamp();
        }

        /// <summary>
        /// The timestamp comes from the shared clock at the moment of the call, not from any value
        /// passed in.
        /// </summary>
        public void SetMoveFor(float InDeltaTime, Vector3 NewAccel, NetworkPredictionDataClientCharacter ClientData)
        {
            DeltaTime = InDeltaTime;            
            Acceleration = NewAccel;
            TimeStamp = GetTimeStamp();
        }
        
    }

    public class NetworkPredictionDataClientCharacter
    {
        public double ClientUpdateTime;
        public double CurrentTimeStamp;
        public bool bUpdatePosition;
        public List<SavedMoveCharacter> SavedMoves;
        public SavedMoveCharacter PendingMove;
        public SavedMoveCharacter LastAckedMove;
        public int MaxSavedMoveCount;
        public float MaxMoveDeltaTime;

        public Vector3 OriginalPositionsOffset;
        public Vector3 PositionOffset;

        public double SmoothingClientTimeStamp;
        public double SmoothingServerTimeStamp;
        public float LastCorrectionDelta;
        public double LastCorrectionTime;

        public NetworkPredictionDataClientCharacter()
        {
            ClientUpdateTime = 0;
            CurrentTimeStamp = 0;
            bUpdatePosition = false;
            SavedMoves = new List<SavedMoveCharacter>();
            // SavedMoves holds at most 96 entries; once it reaches this count, CreateSaveMove
            // empties the whole list.
            MaxSavedMoveCount = 96;
            MaxMoveDeltaTime = 0.125f; 
            PendingMove = null;
            LastAckedMove = null;
            OriginalPositionsOffset = Vector3.zero;
            PositionOffset = Vector3.zero;
            SmoothingClientTimeStamp = 0;
            SmoothingServerTimeStamp = 0;
            LastCorrectionTime = 0;
        }

        /// <summary>
        /// Returns a fresh move without adding it to SavedMoves. If the list already holds
        /// MaxSavedMoveCount moves, it is cleared first, which drops every unacknowledged move
        /// rather than only the oldest.
        /// </summary>
        public SavedMoveCharacter CreateSaveMove()
        {
            if (SavedMoves.Count >= MaxSavedMoveCount)
            {
                Console.WriteLine("CreateSavedMove: Hit limit of {0} saved moves (timing out or very bad ping?)", SavedMoves.Count);
                SavedMoves.Clear();
            }

            return new SavedMoveCharacter();            
        }



        /// <summary>
        /// Searches from the oldest end and returns the first move whose timestamp lies within
        /// SMALL_NUMBER of the one given, or -1 when nothing matches or the list is empty.
        /// </summary>
        public int GetSavedMoveIndex(double TimeStamp)
        {
            if (SavedMoves.Count > 0)
            {
                for (int i = 0; i < SavedMoves.Count; ++i)
                {
                    if (Math.Abs(SavedMoves[i].TimeStamp - TimeStamp) <= AgentComponent_CharacterMovement.SMALL_NUMBER)
                        return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Removes the acked move and all before it. With five saved moves and index 2, removeCount
        /// is 3 and two moves remain. An index past the end is clamped to the list's count, and -1
        /// leaves the list as it is.
        /// </summary>
        public void AckMove(int AckedMoveIndex)
        {
            if(AckedMoveIndex != -1)
            {
                int removeCount = Math.Min(AckedMoveIndex + 1, SavedMoves.Count);
                if (removeCount > 0)
                {
                    SavedMoves.RemoveRange(0, removeCount);
                }
            }
        }

    };

    public class ClientAdjustment
    {
        public double TimeStamp;
        public float DeltaTime;
        public bool bAckGoodMove;
        public Vector3 NewLoc;
        public Vector3 NewVel;

        public ClientAdjustment()
        {
            TimeStamp = 0;
            DeltaTime = 0;
            bAckGoodMove = false;
            NewLoc = Vector3.zero;
            NewVel = Vector3.zero;
        }
    }

    public class NetworkPredictionDataServerCharacter
    {
        

        public ClientAdjustment PendingAdjustment;
        public double CurrentClientTimeStamp;
        public double ServerTimeStamp;
        public double LastUpdateTime;
        public double ServerTimeStampLastServerMove;
        public float MaxMoveDeltaTime;

        public NetworkPredictionDataServerCharacter()
        {
            CurrentClientTimeStamp = 0;
            ServerTimeStamp = 0;
            LastUpdateTime = 0;
            PendingAdjustment = new ClientAdjustment();
            ServerTimeStampLastServerMove = 0;
            MaxMoveDeltaTime = 0.125f; 
        }

        /// <summary>
        /// With CurrentClientTimeStamp 10.00, a client stamp of 10.05 gives 0.05, while 10.30 is
        /// capped to 0.125.
        /// </summary>
        public float GetServerMoveDeltaTime(double ClientTimeStamp)
        {
            return (Mathf.Min(MaxMoveDeltaTime , (float)(ClientTimeStamp - CurrentClientTimeStamp)));
        }
    }
    
}
