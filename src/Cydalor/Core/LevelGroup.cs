/*
 * Holds one group of level block templates and hands them out in shuffled order, so a template
 * does not repeat until the rest of the queue has been used. Init reads the group's starting
 * distance from config and fills the queue. Each call to GetRandomBlockTemplate dequeues one
 * template and refills the queue when it runs empty. Templates are filtered by the disabled list
 * and the current theme. previousTemplate remembers the last template handed out, so that a refill
 * never puts it first and a back-to-back repeat is avoided. LevelPanner links groups through
 * nextGroup and previousGroup and moves to the next group once enough blocks have been visited.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Cydalor.Core {
	[Serializable]
	class LevelGroup : CoreObject {
		public List<LevelBlock> blockTemplates = new List<LevelBlock>();
		[HideInInspector]
		public Queue<LevelBlock> availableBlockTemplates = new Queue<LevelBlock>();
		
		public string groupKey;
		/// <summary>
		/// LevelPanner moves to the next group once the number of visited blocks is strictly
		/// greater than that group's value. When groupKey is set, config overrides the Inspector
		/// value.
		/// </summary>
		public int requireBlocksVisited;
		
		[HideInInspector]
		public LevelGroup nextGroup;
		[HideInInspector]
		public LevelGroup previousGroup;
		[HideInInspector]
		public LevelBlock previousTemplate;

		GameplayService gameplayService;

		public void Init() {
			if (!string.IsNullOrEmpty(groupKey)) {
				requireBlocksVisited = AppConfig.Get<int>("Gameplay.BlockGroupStartingDistances." + groupKey, requireBlocksVisited);
			}

			gameplayService = GetContext().GetService<GameplayService>();

			PopulateAvailableBlockTemplates();
		}

		/// <summary>
		/// Clearing previousTemplate lets the next refill place any template first.
		/// </summary>
		public void Reset() {
			availableBlockTemplates.Clear();
			previousTemplate = null;
		}
		
		public LevelBlock GetRandomBlockTemplate() {
			// With no templates this returns null, and with one it returns that template without
			// touching the queue or previousTemplate.
			if (blockTemplates.Count == 0) {
				return null;
			} else if (blockTemplates.Count == 1) {
				return blockTemplates[0];
			} else {
				if (availableBlockTemplates.Count <= 0) {
					PopulateAvailableBlockTemplates();
				}
				
				if (availableBlockTemplates.Count == 1) {
					// Whichever branch runs, the dequeued template is recorded as previousTemplate
					// for the next refill.
					return previousTemplate = availableBlockTemplates.Dequeue();
				} else {
					var template = availableBlockTemplates.Dequeue();
					previousTemplate = template;
					return template;
				}
			}
		}

		void PopulateAvailableBlockTemplates() {
			// Names are compared to template.name exactly, including case.
			var disabledTemplates = AppConfig.Get<string[]>("Gameplay.DisabledBlockTemplates", null);
			var populatingTemplates = new List<LevelBlock>();

			gameplayService = GetContext().GetService<GameplayService>();
					
			foreach (var item in blockTemplates) {
				//Skip any templates that are disabled unless it was used last pass
				if (IsTemplateDisabled(disabledTemplates, item) && item != previousTemplate) {
					continue;
				}

				// If GameplayService cannot be found, every item is skipped here and the fallback
				// below adds all templates.
				if (item == null || gameplayService == null) {
					continue;
				}

				// Normal-theme templates are always eligible; other templates are eligible only
				// when their theme matches the current gameplay theme.
				if (item.theme == Theme.Normal || gameplayService.theme == item.theme) {
					populatingTemplates.Add(item);
				}
			}
			
			//If no templates passed our previous test, populate with everything
			if (populatingTemplates.Count <= 0) {
				// This fallback ignores the disabled list and the theme filter.
				foreach (var item in blockTemplates) {
					populatingTemplates.Add(item);
				}
			}
			
			//Preserve our last item: it is not picked first
			var oldItem = populatingTemplates.Count > 1 && populatingTemplates.Remove(previousTemplate) ? previousTemplate : null;

			while (populatingTemplates.Count > 0) {
				// Random.Range with integer arguments excludes the upper bound, so every index in
				// the list can be drawn.
				var randIndex = UnityEngine.Random.Range(0, populatingTemplates.Count);
				var item = populatingTemplates[randIndex];

				availableBlockTemplates.Enqueue(item);
				populatingTemplates.RemoveAt(randIndex);

				if (oldItem != null) {
					populatingTemplates.Add(oldItem);
					oldItem = null;
				}
			}
		}

		bool IsTemplateDisabled(string[] disabledTemplates, LevelBlock template) {
			//This should never happen unless something has gone terribly wrong
			if (template == null) {
				// A null entry counts as disabled, so the filter loop skips it.
				return true;
			}

			if (disabledTemplates == null || disabledTemplates.Length <= 0) {
				return false;
			}

			foreach (var disabledTemplate in disabledTemplates) {
				if (template.name.Equals(disabledTemplate)) {
					return true;
				}
			}

			return false;
		}
	}
}
