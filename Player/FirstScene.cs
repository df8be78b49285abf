using System;
using System.Collections.Generic;
using System.IO;
using DorvoRix;
using Evrofen;
using UnityEngine;

namespace Player
{
    /// <summary>
    /// The game's first scene as the Unity scene would hold it: a root object with the DiagramController, whose scene
    /// diagram is saved with Evrofen.Serialization and handed over as a TextAsset, and the object links it names.
    /// The game's launch elements are not in the build yet, so the scene diagram holds nothing of the game.
    /// </summary>
    public static class FirstScene
    {
        public const string DiagramName = "Launch";

        public static DiagramStorage BuildDiagram()
        {
            return NewDiagram(DiagramName);
        }

        public static DiagramStorage NewDiagram(string name)
        {
            return new DiagramStorage { Id = Guid.NewGuid().ToString(), Name = name, SceneName = DiagramName };
        }

        public static DiagramController Load()
        {
            return Load(BuildDiagram());
        }

        public static DiagramController Load(params DiagramStorage[] diagrams)
        {
            return Load(new DiagramController.ObjectLinkData[0], diagrams);
        }

        /// <summary>
        /// Creates the scene root and its DiagramController with these object links and scene diagrams; Awake builds them.
        /// </summary>
        public static DiagramController Load(IEnumerable<DiagramController.ObjectLinkData> links, params DiagramStorage[] diagrams)
        {
            var root = new GameObject("DiagramController");
            root.SetActive(false);
            var controller = root.AddComponent<DiagramController>();
            controller.ObjectLinks.AddRange(links);
            foreach (var diagram in diagrams)
            {
                controller.SceneDiagrams.Add(new DiagramController.SceneDiagramData(diagram.Id, diagram.Name, ToAsset(diagram)));
            }
            root.SetActive(true);
            return controller;
        }

        /// <summary>Saves the diagram as the editor does and reads the file back as the scene's TextAsset.</summary>
        public static TextAsset ToAsset(DiagramStorage diagram)
        {
            var folder = Path.Combine(Application.temporaryCachePath, "Diagrams");
            var fileName = diagram.Id + ".bytes";
            Serialization.Serialize(diagram, folder, fileName);
            return new TextAsset(File.ReadAllBytes(Path.Combine(folder, fileName))) { name = diagram.Name };
        }
    }
}
