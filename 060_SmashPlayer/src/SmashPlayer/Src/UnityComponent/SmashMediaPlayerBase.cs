/*
 * Base component that wraps an IPlayer and links components into a parent/child tree. Attach
 * registers this component with a parent and attaches the underlying players. Detach undoes both.
 * Enabling and disabling set the player's IsMediaEnable flag. Destroying a component detaches its
 * children before detaching itself.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

using SmashPlayer.Src.Core.Base;

namespace SmashPlayer.Src.UnityComponent{
	[ExecuteInEditMode]
	public class SmashMediaPlayerBase : MonoBehaviour{

		public IPlayer player{get; protected set;}

		//attach super player
		public SmashMediaPlayerBase playerAttached{
			get;
			private set;
		}

		//children player attached me
		public List<SmashMediaPlayerBase> childrenPlayers{
			get{return m_ChildrenPlayers;}
		}
		List<SmashMediaPlayerBase> m_ChildrenPlayers = new List<SmashMediaPlayerBase>();


		public void Attach(SmashMediaPlayerBase playerAttached){
			// Leaves any previous parent before joining the new one.
			Detach();

			this.playerAttached = playerAttached;
			if(playerAttached != null) playerAttached.Register(this);
			player.Attach(playerAttached.player);
		}

		public void Detach(){
			player.Detach();
			if(playerAttached != null) playerAttached.DeRegister(this);
			playerAttached = null;
		}

		protected virtual void Register(SmashMediaPlayerBase player) {
			// Registering the same child twice throws; removing an unregistered child throws too.
			if(childrenPlayers.Contains(player)) throw new ApplicationException("player has already registered.");

			childrenPlayers.Add(player);
		}

		protected virtual void DeRegister(SmashMediaPlayerBase player) {
			if(!childrenPlayers.Contains(player)) throw new ApplicationException("player not registered yet.");
			
			childrenPlayers.Remove(player);
		}

		protected virtual void OnEnable() {
            player.IsMediaEnable = true;
		}

		protected virtual void OnDisable() {
            player.IsMediaEnable = false;
		}

		protected virtual void OnDestroy() {

			// Iterates backwards because each child's Detach removes it from this list.
			for(int i=childrenPlayers.Count-1; i>=0; i--) childrenPlayers[i].Detach();
			Detach();
		}

	}

}
