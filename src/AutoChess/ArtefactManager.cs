/*
 * Keeps the hero's artefact types, each picked at random from all ArtefactType values.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AutoChess
{
    public class ArtefactManager : MonoBehaviour
    {
        List<ArtefactType> heroArtifacts = new List<ArtefactType>();

        public void AddRandomArtifactToHero()
        {
            // The list is capped at six and later calls are ignored. Duplicates are allowed.
            if (heroArtifacts.Count >= 6) return;
            var values = Enum.GetValues(typeof(ArtefactType));
            heroArtifacts.Add((ArtefactType)values.GetValue(UnityEngine.Random.Range(0, values.Length)));
        }

        public List<ArtefactType> GetHeroArtifacts() => heroArtifacts;
    }
}
