/*
 * Turns a property specification into a generated property that forwards to a property of a field
 * on the generated class. The getter returns this.BoundToObject.BoundToProperty and the setter
 * assigns value to it. Read and Write choose which accessors exist, and ReturnType names the
 * property type.
 */
using System;
using System.CodeDom;

namespace Solravio.Hemlock.XamlDOM.Specifications
{
	[Handles("property")]
	public class PropertySpec : Spec
	{
		private string name;
		private string boundObj;
		private string boundProp;
		private bool read;
		private bool write;
		private string returnType;
		
		public PropertySpec() 
		{
			this.name = null;
			this.boundObj = null;
			this.boundProp = null;
			// Both accessors are on unless the specification turns one off.
			this.read = true;
			this.write = true;
			this.returnType = null;
		}
		  	
		public override string SpecName { get { return "Property Specification"; } }
		
		public override System.CodeDom.CodeTypeMember GenerateCode( ref CodeCompileUnit ccu )
		{	
			CodeMemberProperty p = new CodeMemberProperty();
			p.HasGet = read;
			p.HasSet = write;
			p.Name = name;
			// ReturnType is passed as a type name string and is not resolved here, so it appears
			// in the output exactly as given.
			p.Type = new CodeTypeReference( returnType );
			
			if( read ) p.GetStatements.Add( new CodeMethodReturnStatement( 
				new CodePropertyReferenceExpression(
					new CodeFieldReferenceExpression(
						new CodeThisReferenceExpression(), 
						boundObj ),
					boundProp ) ) );
			
			if( write ) p.SetStatements.Add( new CodeAssignStatement( 
				new CodePropertyReferenceExpression(
					new CodeFieldReferenceExpression(
						new CodeThisReferenceExpression(), 
						boundObj ),
					boundProp ),
					new CodeArgumentReferenceExpression( "value" ) ) );
						
						// The "Auto Generated" marker is framed by two further comment lines in
						// the output.
						p.Comments.Add( new CodeCommentStatement( "" ) );
						p.Comments.Add( new CodeCommentStatement( "Auto Generated" ) );
						p.Comments.Add( new CodeCommentStatement( "" ) );
						
						return p;
		}
		
		public override bool IsValid()
		{
			// A property with neither accessor cannot be generated, so having both flags off is
			// invalid, just as any missing name is.
			if( name == null ||
				boundObj == null ||
				boundProp == null ||
				returnType == null )
				return false;
			
			else if( read == false && write == false ) return false;
			else return true;
		}
		
		public string Name
		{
			set { name = value; }
			get { return name; }
		}
		
		public string BoundToObject
		{
			set { boundObj = value; }
			get { return boundObj; }
		}
		
		public string BoundToProperty
		{
			set { boundProp = value; }
			get { return boundProp; }
		}
		
		public bool Read
		{
			set { read = value; }
			get { return read; }
		}
		
		public bool Write
		{
			set { write = value; }
			get { return write; }
		}
		
		public string ReturnType
		{
			set { returnType = value; }
			get { return returnType; }
		}
	}
}
