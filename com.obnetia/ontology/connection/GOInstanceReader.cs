/*
 * Reads a tab-separated annotation file in which each row links a database object to a GO
 * accession, and attaches the rows to the concepts of conceptModel. Each matching row becomes a
 * ClassifiedInstance, and the rows are grouped per product under an id/name key. After the whole
 * file is read, concepts and ProductInstances get their instance arrays, and the product table is
 * stored in the model. Callers must set FileName, conceptModel, NoColumns and the column indices
 * before calling init(). aMain shows that order, taking a concept model from an OBOReader and the
 * column indices from the import dialog.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Collections;
using System.Windows.Forms;

using com.obnetia.ontology.model;
using com.obnetia.util;

namespace com.obnetia.ontology.connection
    {
    public class GOInstanceReader {
    public string ErrorMessage;
    public string FileName;

    /// <summary>The Reader remove references to concepts in the meta-layer
    /// not contained in the ConceptModel</summary>
    public ConceptModel conceptModel;


    /// <summary>
    /// Must equal the field count of each data line. With the default 0 every non-empty line is
    /// skipped, because Split always returns at least one field.
    /// </summary>
    public int NoColumns=0; //The total number of columns in the file
    public int DatabaseNameColumn=-1; //The stemname of the database (optional)
    public int DatabaseIdColumn=-1; //The unique id of the object in the database
    public int GoIdColumn=-1; //The accessionid of the GO concept/term
    public int DescriptionColumn=-1; //Optional description of why the protein
                                     // have that classification

    public int EvidenceColumn=-1; // Evidence code (IEA, TAS,IC, etc..)
    public int ScoreColumn=-1; // Probability that means something..

    /// <summary>
    /// Returns false and sets ErrorMessage when the file is missing, when a required column is
    /// unset, or when any exception is thrown. On success the results exist only as side effects on
    /// concepts, products and conceptModel.
    /// </summary>
    public bool init() {
      try {
        if (!File.Exists(FileName)) {
          ErrorMessage="No such file";
          return false;
        }
        // There MUST be columns defined for accession and GO term
        if (DatabaseIdColumn==-1 ) {
          ErrorMessage="No protein accession column";
          return false;
        }
        if (GoIdColumn==-1 ) {
          ErrorMessage="No GO term column";
          return false;
        }

        using StreamReader sr=new StreamReader(FileName);
        bool go=true;
        int lineNo=0;

        // Concept -> list of ClassifiedInstances
        Hashtable conceptHash=new Hashtable();
        // databaseid -> ProductInstance
        Hashtable productHash=new Hashtable();
        // ProductInstance -> classifiedInstancehash (<Concept,ClassifiedInstance>)
        Hashtable productToClassifierHash=new Hashtable();
        // Reading stops only when ReadLine returns null at end of file. Blank lines are skipped
        // but still counted in lineNo, so reported line numbers match the file.
        while (go) {
          string l=sr.ReadLine();
          lineNo++;
          if (l==null)
            go=false;
          else if (l.Length!=0) {
            string[] fields=l.Split('\t');
            // No point in continuing...
            if (fields.Length!=NoColumns) {
              Console.WriteLine("File format error at line "+lineNo );
              continue;
            }

            string dbid=fields[DatabaseIdColumn];
            string goid=fields[GoIdColumn];

            string dbname=null;
            if(DatabaseNameColumn!=-1) {
              dbname=fields[DatabaseNameColumn];
            }

            // A row whose GO accession is not found in the model is dropped without any message.
            Concept c=Concept.getConceptByAcc(conceptModel.Concept,goid);

            if (c!=null){
              ClassifiedInstance thisCI=new ClassifiedInstance();
              if (EvidenceColumn!=-1) {
                thisCI.evidence=fields[EvidenceColumn];
              } if (ScoreColumn!=-1) {
                // If the score does not parse, the error is logged and the row is still kept, with
                // score left at its default value.
                try {
                  thisCI.score=double.Parse(fields[ScoreColumn]);
                } catch (Exception) {
                  Console.WriteLine("File format error at line "+lineNo +" column "+ScoreColumn);
                }
              } 
              thisCI.concept=c;
              if (!conceptHash.ContainsKey(c)) {
                conceptHash.Add(c,new ArrayList());
              }
              ((ArrayList)conceptHash[c]).Add(thisCI);

              // Get or instanciate this productInstance
              string id=fields[DatabaseIdColumn]+"/"+dbname;
              ProductInstance pi=null;
              if (productHash.ContainsKey(id)) {
                pi=(ProductInstance)productHash[id];
              } else {
                // Description and name come from the first row seen for this key. Later rows for
                // the same product do not change them.
                pi=new ProductInstance();
                pi.name=dbname;
                if (DescriptionColumn!=-1) {
                  pi.description=fields[DescriptionColumn];
                }
                pi.database=fields[DatabaseIdColumn];
                productHash.Add(id,pi);
                productToClassifierHash.Add(pi,new Hashtable());
              }
              thisCI.productInstance=pi;
              // Bind the productInstance with the classifiedInstance
              Hashtable cih=((Hashtable)productToClassifierHash[pi]);
              // A product keeps only its first instance for each concept, while conceptHash keeps
              // every row. For example, two rows for "A1/DB" with the same GO id give that concept
              // 2 instances but the product only 1.
              if (!cih.ContainsKey(thisCI.concept)) {
                cih.Add(thisCI.concept,thisCI);
              }
          }
          }

        }
        // Now initiate all ProductInstances with the correct instances...
        foreach (ProductInstance pinstance in productToClassifierHash.Keys){
          Hashtable h=(Hashtable)productToClassifierHash[pinstance];
          // The array has one slot per distinct concept. Its order follows Hashtable enumeration,
          // not file order.
          pinstance.classifiedInstances=new ClassifiedInstance[h.Keys.Count];
          int index=0;
          foreach (Concept key in h.Keys) {
            pinstance.classifiedInstances[index++]=(ClassifiedInstance)h[key];
          }
        }
        // now initiate all Concepts with the correct instances...
        foreach(Concept c in conceptHash.Keys) {
          ArrayList al=(ArrayList)conceptHash[c];
          // This replaces instances only on concepts that matched at least one row. All other
          // concepts keep their previous arrays.
          c.instances=new ClassifiedInstance[al.Count];
          Array.Copy(al.ToArray(),0,c.instances,0,c.instances.Length);
        }
        conceptModel.ProductInstanceTable=productHash;
        return true;
      } catch (Exception e) {
        ErrorMessage=e.ToString();
        return false;
      }

    }
    /// <summary>
    /// Loads the biological aspect of an OBO file and then lets the user map columns in the import
    /// dialog. Afterwards it prints, for each concept that has instances, the concept name and its
    /// instance count.
    /// </summary>
    public static void aMain(string[] args) {
      OBOReader reader=new OBOReader();
      reader.FileName="c:\\GEOSOFT\\goslim_generic.obo.txt";
      reader.Init();
      Concept bioroot=reader.MetaInformation[(int)DataAspect.BIOLOGICAL].RootConcept;
      GOInstanceReader insReader=new GOInstanceReader();
      insReader.conceptModel=new ConceptModel(reader.MetaInformation[(int)DataAspect.BIOLOGICAL]);
      insReader.FileName="c:\\GEOSOFT\\gene_association.goa_human";
      com.obnetia.import.ImportForm ifm=new com.obnetia.import.ImportForm();
      ifm.FileName="c:\\GEOSOFT\\gene_association.goa_human";
      ifm.ShowDialog();
      if (ifm.LastForm==null)
        return;
      if (ifm.LastForm.DialogResult==DialogResult.OK) {
        com.obnetia.import.HeaderForm hf=(com.obnetia.import.HeaderForm)ifm.LastForm;
        insReader.DatabaseIdColumn=hf.idCol;
        insReader.DatabaseNameColumn=hf.dbCol;
        insReader.DescriptionColumn=hf.descriptionCol;
        insReader.EvidenceColumn=hf.evidenceCol;
        insReader.GoIdColumn=hf.goCol;
        insReader.ScoreColumn=hf.scoreCol;
        insReader.NoColumns=hf.columnCount;
        insReader.init();
        for (int i=0;i<bioroot.AllConcepts.Length;i++) {
          if (bioroot.AllConcepts[i].instances!=null) {
            Console.WriteLine(bioroot.AllConcepts[i].name+"\t"+bioroot.AllConcepts[i].instances.Length);
          }
        }
      }
    }
    class ParsedInstance {
		public string goId;
		public string databasename;
		public string id;
		public string description;
		public string evidence;
		public double score;
		}

	}

}
