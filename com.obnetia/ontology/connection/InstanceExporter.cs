/*
 * Writes the annotated products of a concept, and of every concept reachable through its navigable
 * outgoing relations, to a tab-separated file under one header line.
 */
using System;
using System.Collections;
using System.IO;
using com.obnetia.ontology.model;

namespace com.obnetia.ontology.connection
{
	public class InstanceExporter
	{
		public string FileName;
		public Concept Concept;

		public InstanceExporter()
		{
		}
		/// <summary>
		/// Returns false when FileName or Concept is unset or when writing throws, and true once
		/// the file is flushed and closed.
		/// </summary>
		public bool initSave(){
			try
			{
				if(FileName==null)
					return false;
				
				if(Concept==null)
					return false;
				
				using StreamWriter sw =File.CreateText(FileName);
				sw.WriteLine("GOACCESSION\tID\tDB\tEVIDENCE\tDESCRIPTION\tSCORE");
				dumpConcept(Concept,sw,new Hashtable());
				
				
				sw.Flush();
				sw.Close();
				return true;
			}catch(Exception){
				return false;
			}
		}
		protected void dumpConcept(Concept cc,StreamWriter swriter,Hashtable visitedTable){
			// Keyed by accession, so a concept reached along several paths or through a cycle is
			// written only once.
			if( visitedTable.ContainsKey(cc.acc)){				
				return;
			}
			visitedTable.Add(cc.acc,null);
			if(cc.instances!=null){
				for(int j=0;j<cc.instances.Length;j++){
					ClassifiedInstance i = cc.instances[j];
					swriter.WriteLine(i.concept.acc+"\t"+i.productInstance.database+"\t"+i.productInstance.name+"\t"+i.evidence+"\t"+i.productInstance.description+"\t"+i.score);
				}
			}
			for (int i=0;i<cc.relations.Length;i++){
				
				// Depth first, following only navigable relations that start at this concept.
				if(cc.relations[i].IsNavigable && cc.relations[i].fromConcept==cc)
					dumpConcept(cc.relations[i].toConcept,swriter,visitedTable);
				
			}
		}
	}
}
