/*
 * Writes the loaded concept graph out as an OBO text file. initSave needs FileName and Concept set
 * first. It writes the header lines, walks the graph from Concept through dumpConcept, then ends
 * with a part_of typedef stanza. dumpConcept writes one [Term] stanza per concept and then
 * recurses into its children, so a term appears before its descendants. Any exception during the
 * save makes initSave return false, and the file may be left partly written.
 */
using System;
using System.Collections;
using System.IO;
using com.obnetia.ontology.model;
namespace com.obnetia.ontology.connection
{
	public class OBOExporter
	{
		
		public OBOExporter()
		{
		}
		
		public bool initSave()
		{
			try
			{
				if (FileName == null)
					return false;
				if (Concept == null)
					return false;
				using StreamWriter swriter = File.CreateText(FileName);
				swriter.WriteLine("format-version: 1.0");
				swriter.WriteLine("date: " + System.DateTime.Now.ToLongDateString());
				swriter.WriteLine("saved-by: noidea");
				swriter.WriteLine("auto-generated-by: SeqExplorer 1.0");
				swriter.WriteLine("default-namespace: gene_ontology");
				// A fresh table for each save, so terms written by an earlier export are not
				// skipped.
				dumpConcept(Concept, swriter, new Hashtable());
				swriter.WriteLine("[Typedef]");
				swriter.WriteLine("id: part_of");
				swriter.WriteLine("name: Part of");
				swriter.Flush();
				swriter.Close();
				return true;
			}
			catch (System.Exception)
			{
				return false;
			}
		}
		
		
		
		
		protected void  dumpConcept(Concept cc, StreamWriter swriter, Hashtable visitedTable)
		{
			
			// Keyed by acc, so a concept reached through several parents is written once and a
			// cycle ends the recursion.
			if (visitedTable.ContainsKey(cc.acc))
				return ;
			else
				visitedTable.Add(cc.acc, null);
			
			swriter.Write(System.Environment.NewLine);
			
			swriter.WriteLine("[Term]");
			
			swriter.WriteLine("id: " + cc.acc);
			swriter.WriteLine("name: " + cc.name);
			// Every term gets the root concept's name as its namespace, not its own OntologyName.
			swriter.WriteLine("namespace: " + Concept.name);
			
			swriter.WriteLine("def: " + cc.definition);
			// Relations where this concept is toConcept lead to its parents. The root is skipped
			// here, so it gets no is_a or relationship lines.
			if (cc != Concept)
			{
				for (int a = 0; a < cc.relations.Length; a++)
				{
					if (cc.relations[a].IsNavigable && cc.relations[a].toConcept == cc)
					{
						if (cc.relations[a].RelationType.isGeneralisation())
							swriter.WriteLine("is_a: " + cc.relations[a].fromConcept.acc);
						else
							swriter.WriteLine("relationship: " + cc.relations[a].RelationType.RelationName + " " + cc.relations[a].fromConcept.acc);
					}
				}
			}
			
			// Recurse only into children, where this concept is fromConcept.
			for (int a = 0; a < cc.relations.Length; a++)
			{
				if (cc.relations[a].IsNavigable && cc.relations[a].fromConcept == cc)
				{
					dumpConcept(cc.relations[a].toConcept, swriter, visitedTable);
				}
			}
			swriter.Write(System.Environment.NewLine);
		}
		/// The name of the file to dump the Ontology to. 
		public System.String FileName;
		/// Parsed Ontology
		public Concept Concept;
	}
}
