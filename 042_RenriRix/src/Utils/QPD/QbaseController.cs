/*
 * Wraps one Qbase database and converts between its record-and-attribute API and the Entry, Group
 * and ProductAttribute types. The database is opened from a QPD file with a DDQ, read from a
 * memory stream, or created empty. Record work goes through one shared cursor: a fetch makes a
 * record active, later get, set and remove calls act on it, and saveRec writes it. The read and
 * write paths therefore hold threadLock around a fetch and the calls after it. ID queries set or
 * reset a search filter, walk each class's members, and merge them into maps from object ID to the
 * class IDs it occurs in.
 */
using System;
using System.Collections.Generic;
using System.IO;
using RenriRix.Utils.QPD.Data;
using RenriRix.Utils.QPD.Extensions;
using Qbase;

namespace RenriRix.Utils.QPD
{
    public class QbaseController
    {

        /// <summary>
        /// True once a database has been created, opened or handed to the three-argument
        /// constructor, and false again after a successful CloseQbaseFile.
        /// </summary>
        public bool HasOpenFile => currentQbaseFile is object; // open Qbase file

        /// <summary>
        /// DDQ path used by the single-argument OpenQbaseFile overload; only the constructors
        /// assign it, and it is not checked for existence there.
        /// </summary>
        public string DDQFile { get; private set; }

        Dictionary<short, Type> AttributeTypeDictionary => AttributeTypeDictionary_m ?? ( AttributeTypeDictionary_m = new Dictionary<short, Type>() ); // mapping of attribute ID to type
        Dictionary<short, Type> AttributeTypeDictionary_m;
        /// <summary>
        /// Handle that every record and ID operation uses; null means no database is held. Members
        /// other than the create, open and close methods use it directly, so one of those (or the
        /// three-argument constructor) has to run first.
        /// </summary>
        CQbaseFile currentQbaseFile; // open Qbase file
        CQbaseFile currentDDQFile; // DDQ for open Qbase file

        /// <summary>
        /// Private monitor target; holding it across a fetch and the reads or writes that follow
        /// keeps another thread from moving the active record in between. C# lock is re-entrant, so
        /// helpers that lock again on the same thread do not block.
        /// </summary>
        object threadLock = new object();

        /// <summary>
        /// Leaves DDQFile unset; the two-argument OpenQbaseFile and the stream overload can still
        /// open a database.
        /// </summary>
        public QbaseController()
        {
            DDQFile = default;
        }

        public QbaseController( string ddqFile )
        {
            DDQFile = ddqFile;
        }

        /// <summary>
        /// Adopts an already opened handle; because currentQbaseFile is then non-null,
        /// CreateQbaseFile and the checking OpenQbaseFile overloads throw until CloseQbaseFile
        /// succeeds.
        /// </summary>
        public QbaseController( string ddqFile, CQbaseFile qbaseFile ) : this( ddqFile )
        {
            currentQbaseFile = qbaseFile;
        }

        /// <summary>
        /// Starts an empty database in memory; refuses with ApplicationException when a handle is
        /// already held.
        /// </summary>
        public void CreateQbaseFile()
        {
            if ( currentQbaseFile is object )
                throw new ApplicationException( "Has already an open Qbase file!" );

            lock ( threadLock )
            {
                currentQbaseFile = new CQbaseFile();
            }
        }

        /// <summary>
        /// Opens qpdFile with the DDQ path from DDQFile. The new handle is stored only after
        /// openDatabase reports success, so a failed open throws and leaves HasOpenFile false.
        /// </summary>
        public void OpenQbaseFile( string qpdFile )
        {
            if ( currentQbaseFile is object )
                throw new ApplicationException( "Has already an open Qbase file!" );

            if ( !File.Exists( qpdFile ) )
                throw new ApplicationException( "QPD file doesn't exist!" );

            lock ( threadLock )
            {
                CQbaseFile cqb = new CQbaseFile();
                if ( !cqb.openDatabase( DDQFile, qpdFile ) )
                {
                    throw new ApplicationException( "Failed to open QPD file." );
                }
                currentQbaseFile = cqb;
            }
        }

        /// <summary>
        /// Takes the DDQ path explicitly and checks that both files exist; the new handle replaces
        /// currentQbaseFile once openDatabase has been called.
        /// </summary>
        public void OpenQbaseFile( string ddqFile, string qpdFile )
        {
            if ( !File.Exists( ddqFile ) )
                throw new ApplicationException( "DDQ file doesn't exist!" );

            if ( !File.Exists( qpdFile ) )
                throw new ApplicationException( "QPD file doesn't exist!" );

            lock ( threadLock )
            {
                CQbaseFile cqb = new CQbaseFile();
                cqb.openDatabase( ddqFile, qpdFile );
                currentQbaseFile = cqb;
            }
        }

        /// <summary>
        /// Loads the database from the bytes in qpdStream through readStreamBuffer, with no DDQ
        /// path; on failure it throws and the controller keeps no handle.
        /// </summary>
        public void OpenQbaseFile( MemoryStream qpdStream )
        {
            if ( currentQbaseFile is object )
                throw new ApplicationException( "Has already an open Qbase file!" );

            lock ( threadLock )
            {
                CQbaseFile cqb = new CQbaseFile();
                if ( cqb.readStreamBuffer( qpdStream ) )
                {
                    currentQbaseFile = cqb;
                }
                else
                {
                    throw new ApplicationException( "Failed to open QPD stream." );
                }
            }
        }

        /// <summary>
        /// Throws NullReferenceException rather than ApplicationException when nothing is open. The
        /// handle is cleared only when closeDatabase succeeds, so after a failed close HasOpenFile
        /// stays true and a retry uses the same handle.
        /// </summary>
        public void CloseQbaseFile()
        {
            if ( currentQbaseFile is null )
                throw new NullReferenceException( "There is no open Qbase file." );

            lock ( threadLock )
            {
                if ( currentQbaseFile.closeDatabase() )
                {
                    currentQbaseFile = null;
                }
                else
                {
                    throw new ApplicationException( "Failed to close Qbase file!" );
                }
            }
        }

        /// <summary>
        /// Serializes the whole database into a new MemoryStream. writeStreamBuffer takes the
        /// stream by ref, so the reference returned is whatever that call leaves in the variable;
        /// the caller owns and disposes it.
        /// </summary>
        public MemoryStream GetStream()
        {
            lock ( threadLock )
            {
                MemoryStream stream = new MemoryStream();
                currentQbaseFile.writeStreamBuffer( ref stream );
                return stream;
            }
        }

        /// <summary>
        /// Reads all IDs for a class.
        /// 
        /// Type of the value depends on the type of the attribute ID.
        /// </summary>
        public Dictionary<string, uint> ReadAllIDsForClass( uint classID, short? attrId = default )
        {
            // Passing string.Empty as both operator and value fixes T to string. The filter is
            // only applied when attrId has a value, so with the default null attrId every member
            // of the class is read unfiltered.
            return ReadAllIDsForClass<string>( classID, attrId, string.Empty, string.Empty );
        }

        /// <summary>
        /// Reads all IDs for a class.
        /// </summary>
        public Dictionary<string, uint> ReadAllIDsForClass<T>( uint classId, AttributeSearchFilter<T> attrFilter = default )
        {
            // Unpacks the filter into the four-argument overload; a null filter gives a null
            // attribute ID, which only resets filters before the walk.
            return ReadAllIDsForClass( classId, attrFilter?.AttributeID, attrFilter?.CompareOperator, attrFilter is null ? default : attrFilter.Value );
        }

        /// <summary>
        /// Reads all IDs for a class.
        /// </summary>
        public Dictionary<string, uint> ReadAllIDsForClass<T>( uint classId, short? attrId = default, string compareOperator = default, T value = default )
        {
            // Setting the filter and walking the members both act on shared Qbase state, so they
            // run under one lock; a filter set by another thread in between would change the
            // result.
            lock ( threadLock )
            {
                SetAttributeSearchFilter( attrId, compareOperator, value );
                // With one argument this resolves to the private non-generic ReadAllIDsForClass,
                // which needs no defaulted parameters, so the filter just set is used and not
                // reset again.
                return ReadAllIDsForClass( classId );
            }
        }

        /// <summary>
        /// Reads all IDs with its first occurring class.
        /// </summary>
        public Dictionary<string, uint> ReadAllIDsWithFirstClass( uint? classID = default, short? attrId = default )
        {
            // Every array in ids has at least one element, because AddIdAndClass creates each key
            // with one class ID, so Value[0] always exists. It is the class under which the ID was
            // merged first, which follows ecid.GetClassIDs order when classID is null.
            Dictionary<string, uint[]> ids = ReadAllIDs( classID, attrId );
            Dictionary<string, uint> ret = new Dictionary<string, uint>();
            foreach(KeyValuePair<string, uint[]> kvp in ids)
            {
                ret.Add( kvp.Key, kvp.Value[0] );
            }
            return ret;
        }

        /// <summary>
        /// Reads all IDs with their highest preferred class. 
        /// </summary>
        /// <param name="classPreferences">Highest preferred classes in order.</param>
        public Dictionary<string, uint> ReadAllIDsWithPreferences( uint[] classPreferences = null )
        {
            // Always reads every class with no attribute filter, whatever filter an earlier query
            // set.
            Dictionary<string, uint[]> ids = ReadAllIDs();
            Dictionary<string, uint> ret = new Dictionary<string, uint>();
            foreach(KeyValuePair<string, uint[]> kvp in ids)
            {
                // Example: an ID in classes [10, 20, 30] with classPreferences [30, 20]. 10 is
                // taken at i == 0 but has no index, 20 gets priority 1, and 30 with priority 0
                // replaces it, so 30 is chosen. With no listed class present, or a null
                // classPreferences, the first class (10) stays.
                uint selectedClassId = 0;
                int selectedPriority = -1;
                for ( var i = 0; i < kvp.Value.Length; i++ )
                {
                    if ( i == 0 ) // default to highest prio class
                    {
                        selectedClassId = kvp.Value[i];
                    }
                    int classIdPriority = classPreferences is null ? -1 : Array.IndexOf( classPreferences, kvp.Value[i] );
                    if ( classIdPriority >= 0 ) // if preferred class is found; otherwise ignore class
                    {
                        // is new or better class?
                        if ( ( selectedPriority < 0 ) || ( selectedPriority > classIdPriority ) )
                        {
                            selectedPriority = classIdPriority;
                            selectedClassId = kvp.Value[i];
                        }
                    }
                }
                ret.Add( kvp.Key, selectedClassId );
            }
            return ret;
        }

        /// <summary>
        /// Reads all IDs for a class.
        /// 
        /// Type of the value depends on the type of the attribute ID.
        /// </summary>
        public List<KeyValuePair<string, uint>> ReadAllIDsFlat( uint? classId = default, short? attrId = default )
        {
            // Same string defaults as the dictionary form; a null classId reads all classes before
            // the result is flattened.
            return ReadAllIDsFlat<string>( classId, attrId, string.Empty, string.Empty );
        }

        /// <summary>
        /// Reads all IDs for a class.
        /// </summary>
        public List<KeyValuePair<string, uint>> ReadAllIDsFlat<T>( uint? classId = default, short? attrId = default, string compareOperator = default, T value = default )
        {
            return MakeFlat( ReadAllIDs( classId, attrId, compareOperator, value ) );
        }

        /// <summary>
        /// Expands an ID with n classes into n pairs with the same key, e.g. "A" → [5, 7] gives
        /// ("A", 5) and ("A", 7). One ID can therefore appear several times, which is why a list is
        /// returned and not a dictionary.
        /// </summary>
        public static List<KeyValuePair<string, uint>> MakeFlat( Dictionary<string, uint[]> ids )
        {
            List<KeyValuePair<string, uint>> idsWithClass = new List<KeyValuePair<string, uint>>();
            foreach ( var kvp in ids )
            {
                foreach(uint i in kvp.Value)
                {
                    idsWithClass.Add( new KeyValuePair<string, uint>( kvp.Key, i ));
                }
            }
            return idsWithClass;
        }

        /// <summary>
        /// Reads all IDs for a class.
        /// </summary>
        public Dictionary<string, uint[]> ReadAllIDs( uint? classID = default, short? attrId = default )
        {
            // String defaults as above: without an attrId no filter is applied, only reset.
            return ReadAllIDs<string>( classID, attrId, string.Empty, string.Empty );
        }

        /// <summary>
        /// Reads all IDs for a class.
        /// </summary>
        public Dictionary<string, uint[]> ReadAllIDs<T>( uint? classId = default, AttributeSearchFilter<T> attrFilter = default )
        {
            // A null filter gives a null attribute ID and so an unfiltered read.
            return ReadAllIDs( classId, attrFilter?.AttributeID, attrFilter?.CompareOperator, attrFilter is null ? default : attrFilter.Value );
        }

        /// <summary>
        /// Reads all IDs for a class.
        /// </summary>
        public Dictionary<string, uint[]> ReadAllIDs<T>( uint? classId = default, short? attrId = default, string compareOperator = default, T value = default )
        {
            Dictionary<string, uint[]> ids = new Dictionary<string, uint[]>();

            lock ( threadLock )
            {
                // Set once before the class loop; every per-class walk below reuses the same
                // filter.
                SetAttributeSearchFilter( attrId, compareOperator, value );

                // A given classId reads only that class. Otherwise every class ID from
                // ecid.GetClassIDs is walked in turn and merged, so an ID found in class 5 and
                // then 7 ends as [5, 7].
                if ( classId.HasValue )
                {
                    uint classIdVal = classId.Value;
                    Dictionary<string, uint> idsForClass = ReadAllIDsForClass( classIdVal );
                    // The duplicate flag is discarded; IDs repeated across classes are kept as
                    // several class IDs in one array.
                    MergeClassSpecificDictionaryToCompleteDictionary( ids, idsForClass, out _ );
                }
                else
                {
                    foreach ( var currentClassId in ecid.GetClassIDs() )
                    {
                        Dictionary<string, uint> idsForClass = ReadAllIDsForClass( currentClassId );
                        MergeClassSpecificDictionaryToCompleteDictionary( ids, idsForClass, out _ );
                    }
                }
            }

            return ids;
        }

        /// <summary>
        /// Filters are always reset first, so a call with a null attrId clears any filter left by
        /// an earlier query.
        /// </summary>
        void SetAttributeSearchFilter<T>( short? attrId = default, string compareOperator = default, T value = default )
        {
            currentQbaseFile.resetFilters();
            if ( attrId.HasValue )
            {
                // A null operator reaches setFilter as an empty string.
                compareOperator ??= string.Empty;

                Type type = typeof( T );
                // dynamic defers overload resolution of setFilter to run time, so the overload
                // matching the value's actual type (short, int, float, double or string) is chosen
                // while T stays generic.
                dynamic valueD = value;

                // The check goes by type name: long, byte or Nullable<int> (name Nullable`1) throw
                // NotSupportedException before setFilter is reached.
                switch ( type.Name )
                {
                    case nameof( Int16 ):
                    case nameof( Int32 ):
                    case nameof( Single ):
                    case nameof( Double ):
                    case nameof( String ):
                        currentQbaseFile.setFilter( attrId.Value, compareOperator, valueD );
                        break;
                    default:
                        throw new NotSupportedException( $"The type {type} is not supported." );
                }
            }
        }

        /// <summary>
        /// Walks one class with fetchFirstMember/fetchNextMember under whatever filter is set and
        /// reads each member's object ID. It takes no lock itself; the shown callers hold
        /// threadLock and set the filter first. If fetchFirstMember fails, an empty dictionary is
        /// returned. Dictionary.Add throws ArgumentException if the walk yields the same ID twice
        /// for this class.
        /// </summary>
        Dictionary<string, uint> ReadAllIDsForClass( uint classId )
        {
            Dictionary<string, uint> ids = new Dictionary<string, uint>();

            bool success = currentQbaseFile.fetchFirstMember( classId );
            while ( success )
            {
                string id = string.Empty;
                currentQbaseFile.getObjId( ref id );

                ids.Add( id, classId );

                success = currentQbaseFile.fetchNextMember();
            }

            return ids;
        }

        /// <summary>
        /// Merges one class's results into the combined map; duplicateIdFound ends true if any ID
        /// was already present.
        /// </summary>
        static void MergeClassSpecificDictionaryToCompleteDictionary( Dictionary<string, uint[]> ids, Dictionary<string, uint> idsForClass, out bool duplicateIdFound )
        {
            duplicateIdFound = false;
            foreach ( var kvp in idsForClass )
            {
                AddIdAndClass( ids, kvp.Key, kvp.Value, out bool idExisted );
                duplicateIdFound |= idExisted;
            }
        }

        /// <summary>
        /// A repeated ID gets its array grown by one. Array.Resize gives a new array, so the
        /// reference is stored back into the dictionary. Classes keep the order of the calls.
        /// </summary>
        static void AddIdAndClass( Dictionary<string, uint[]> ids, string id, uint classId, out bool duplicateIdFound )
        {
            if ( ids.ContainsKey( id ) )
            {
                duplicateIdFound = true;
                uint[] oldarr = ids[id];
                Array.Resize( ref oldarr, oldarr.Length + 1 );
                oldarr[oldarr.Length - 1] = classId;
                ids[id] = oldarr;
            }
            else
            {
                duplicateIdFound = false;
                ids.Add( id, new uint[] { classId } );
            }
        }

        #region Retrieve entry
        /// <summary>
        /// Determines whether the QPD holds the group.
        /// </summary>
        public bool HasGroup( Group group )
        {
            // Throws ArgumentNullException with the parameter name.
            if ( group is null )
                throw new ArgumentNullException( "group" );

            // Checks through the string-ID HasEntry with group.ID, while HasGroup(uint, uint) uses
            // the numeric existRec overload.
            return HasEntry( group.ClassID, group.ID );
        }

        /// <summary>
        /// Determines whether the QPD holds the group.
        /// </summary>
        /// <param name="classID">The (group) class id.</param>
        /// <param name="id">The group id.</param>
        public bool HasGroup( uint classID, uint id )
        {
            lock ( threadLock )
            {
                // Uses the numeric-ID overload of existRec.
                return currentQbaseFile.existRec( classID, id );
            }
        }

        /// <summary>
        /// Determines whether the QPD holds the entry.
        /// </summary>
        public bool HasEntry( Entry entry )
        {
            if ( entry is null )
                throw new ArgumentNullException( "entry" );

            return HasEntry( entry.ClassID, entry.ID );
        }

        /// <summary>
        /// Determines whether the QPD holds the entry.
        /// </summary>
        /// <param name="classID">The (product) class id.</param>
        /// <param name="id">The product id.</param>
        public bool HasEntry( uint classID, string id )
        {
            lock ( threadLock )
            {
                return currentQbaseFile.existRec( classID, id );
            }
        }

        /// <summary>
        /// Removes the entry from the QPD.
        /// </summary>
        /// <returns><c>true</c> if the record has been removed; otherwise, <c>false</c>. Also returns <c>false</c> if the data has wrong format for <paramref name="classID"/> or <paramref name="id"/>.</returns>
        /// <param name="classID">The entry (group) class id.</param>
        /// <param name="id">The entry (group) id.</param>
        public bool RemoveEntry( uint classID, string id )
        {
            // Class ID 0 and a null or empty ID return false without touching the database;
            // otherwise deleteRec's own result is returned.
            if ( classID > 0 && !string.IsNullOrEmpty( id ) )
            {
                lock ( threadLock )
                {
                    return currentQbaseFile.deleteRec( classID, id );
                }
            }
            return false;
        }

        /// <summary>
        /// Gets the group.
        /// </summary>
        /// <returns>The group for a valid identification; otherwise, <c>null</c>.</returns>
        /// <param name="classID">The group class id.</param>
        /// <param name="id">The group id.</param>
        public Group GetGroup( uint classID, uint id )
        {
            lock ( threadLock )
            {
                // Looks up the group by the string form from Group.FormatID, yet builds the Group
                // from the numeric id cast to int. The IDNumber check confirms that this round
                // trip gives back the same number and throws if it does not.
                if ( !SetActiveRecord( classID, Group.FormatID( id ) ) )
                    return null;

                Group group = new Group( classID, unchecked((int)id) );
                if ( group.IDNumber != id )
                    throw new ApplicationException( "Failed to set the ID number for group!" );

                // overwriteExisting is true, so every readable attribute of the record is copied
                // onto the new group.
                FillEntryWithActive( group, true, false );
                return group;
            }
        }

        /// <summary>
        /// Gets the entry.
        /// </summary>
        /// <returns>The entry for a valid identification; otherwise, <c>null</c>.</returns>
        /// <param name="classID">The (product) class id.</param>
        /// <param name="id">The product id.</param>
        public Entry GetEntry( uint classID, string id )
        {
            lock ( threadLock )
            {
                // A missing record gives null before any Entry is built.
                if ( !SetActiveRecord( classID, id ) )
                    return null;

                Entry entry = new Entry( classID, id );
                FillEntryWithActive( entry, true, false );
                return entry;
            }
        }

        /// <summary>
        /// Gets all entries in the database.
        /// </summary>
        /// <returns>All entries.</returns>
        public List<Entry> GetEntries()
        {
            // Works from the flat list, so an ID found in two classes yields two entries.
            var ids = ReadAllIDsFlat();
            List<Entry> entries = new List<Entry>();
            foreach ( var kvp in ids )
            {
                // Pairs whose class equals this fixed class ID are read as groups; their key has
                // to parse as uint, or uint.Parse throws FormatException. All other pairs are read
                // as entries. GetGroup and GetEntry return null when the record cannot be fetched,
                // and that null is added to the list as it is.
                Entry entry = kvp.Value == 4673584u ?
                    GetGroup( kvp.Value, uint.Parse( kvp.Key ) ) :
                    GetEntry( kvp.Value, kvp.Key );
                entries.Add( entry );
            }
            return entries;
        }

        /// <summary>
        /// Copies the attributes of the active record onto entry. It does no fetch, so the caller
        /// must make the wanted record active first. Returns null when no attribute iterator is
        /// available, otherwise the same entry. A failed read throws NullReferenceException naming
        /// the attribute ID and type.
        /// </summary>
        Entry FillEntryWithActive( Entry entry, bool overwriteExisting = false, bool ignoreValue = false )
        {
            lock ( threadLock )
            {
                CQbAttributeIterator attrIt = null;
                if ( !currentQbaseFile.getAttributeIterator( ref attrIt ) )
                    return null;
                int iNumAttribs = attrIt.nmbOfAttributes();
                for ( int ii = 0; ii < iNumAttribs; ii++ )
                {
                    short attrId = 0;
                    // Indexes whose ID or type info cannot be read are skipped without error.
                    if ( !attrIt.getAttIdAt( ii, ref attrId ) )
                        continue;

                    // With overwriteExisting false, attributes already on entry keep their values;
                    // the shown callers pass true, so every read value replaces the old one.
                    if ( ( overwriteExisting == false ) && ( entry.HasAttribute( attrId ) == true ) )
                        continue; // skip, read value is wanted

                    qbDatatypeId qt = 0;
                    short shDim = 0;
                    short shArraySize = 0;
                    if ( !attrIt.getAttInfoAt( ii, ref attrId, ref qt, ref shDim, ref shArraySize ) )
                        continue;

                    // With ignoreValue, the attribute is added with the CLR type from GetType,
                    // which throws NotSupportedException for struct data; the shown callers pass
                    // false.
                    if ( ignoreValue )
                    {
                        entry.AddAttribute( attrId, GetType( attrId, qt ) );
                    }

                    switch ( qt )
                    {
                        // These datatypes put nothing on the entry.
                        case qbDatatypeId.QB_QDT_IGNORE:
                            break;

                        case qbDatatypeId.QB_QDT_UNKNOWN:
                            break;

                        case qbDatatypeId.QB_QDT_TABLE:
                            break;

                        case qbDatatypeId.QB_QDT_PARTCLASS:
                            break;

                        case qbDatatypeId.QB_QDT_RECTABLE:
                            break;

                        case qbDatatypeId.QB_QDT_STRUCT:
                            if ( attrId == 1604 ) // this one is read as string list
                                goto case qbDatatypeId.QB_QDT_STRING;

                            // An shArraySize above 1 reads an array of structs. The complex type
                            // is looked up for the element (false) to do the read, then again with
                            // isArray, so the attribute is stored under the array type.
                            bool isArray = shArraySize > 1;
                            Type structType = eaid.TryGetComplexTypeForAttribute( attrId, false );
                            object structVal = isArray ? currentQbaseFile.getStructArray( attrId, structType ) : currentQbaseFile.getStruct(attrId, structType);
                            structType = eaid.TryGetComplexTypeForAttribute( attrId, isArray );
                            entry.SetAttribute( attrId, structVal, structType );
                            break;

                        case qbDatatypeId.QB_QDT_DOUBLE:
                            if ( shArraySize > 1 )
                            {
                                // The buffer is sized from shArraySize before getDoubleArray fills
                                // it by ref; the float, int, short and byte cases below follow the
                                // same pattern.
                                double[] doublearray = new double[shArraySize];
                                if ( currentQbaseFile.getDoubleArray( attrId, ref doublearray ) )
                                    entry.SetAttribute( attrId, doublearray );
                                else
                                {
                                    throw new NullReferenceException( $"attrId={attrId} type=double[]" );
                                }
                            }
                            else
                            {
                                double doublevalue = 0;
                                if ( currentQbaseFile.getDouble( attrId, ref doublevalue ) )
                                    entry.SetAttribute( attrId, doublevalue );
                                else
                                {
                                    throw new NullReferenceException( $"attrId={attrId} type=double" );
                                }
                            }
                            break;

                        case qbDatatypeId.QB_QDT_FLOAT:
                            if ( shArraySize > 1 )
                            {
                                float[] floatarray = new float[shArraySize];
                                if ( currentQbaseFile.getFloatArray( attrId, ref floatarray ) )
                                    entry.SetAttribute( attrId, floatarray );
                                else
                                {
                                    throw new NullReferenceException( $"attrId={attrId} type=float[]" );
                                }
                            }
                            else
                            {
                                float floatvalue = 0;
                                if ( currentQbaseFile.getFloat( attrId, ref floatvalue ) )
                                    entry.SetAttribute( attrId, floatvalue );
                                else
                                {
                                    throw new NullReferenceException( $"attrId={attrId} type=float" );
                                }
                            }
                            break;

                        case qbDatatypeId.QB_QDT_INT:
                            if ( shArraySize > 1 )
                            {
                                // QB_QDT_INT is read with the getLong family into 32-bit ints.
                                int[] intarray = new int[shArraySize];
                                if ( currentQbaseFile.getLongArray( attrId, ref intarray ) )
                                    entry.SetAttribute( attrId, intarray );
                                else
                                {
                                    throw new NullReferenceException( $"attrId={attrId} type=int[]" );
                                }
                            }
                            else
                            {
                                int intvalue = 0;
                                if ( currentQbaseFile.getLong( attrId, ref intvalue ) )
                                    entry.SetAttribute( attrId, intvalue );
                                else
                                {
                                    throw new NullReferenceException( $"attrId={attrId} type=int" );
                                }
                            }
                            break;

                        case qbDatatypeId.QB_QDT_SHORT:
                            if ( shArraySize > 1 )
                            {
                                short[] shortarray = new short[shArraySize];
                                if ( currentQbaseFile.getShortArray( attrId, ref shortarray ) )
                                    entry.SetAttribute( attrId, shortarray );
                                else
                                {
                                    throw new NullReferenceException( $"attrId={attrId} type=short[]" );
                                }
                            }
                            else
                            {
                                short shortvalue = 0;
                                if ( currentQbaseFile.getShort( attrId, ref shortvalue ) )
                                    entry.SetAttribute( attrId, shortvalue );
                                else
                                {
                                    throw new NullReferenceException( $"attrId={attrId} type=short" );
                                }
                            }
                            break;

                        case qbDatatypeId.QB_QDT_BYTE:
                            if ( shArraySize > 1 )
                            {
                                byte[] bytearray = new byte[shArraySize];
                                if ( currentQbaseFile.getByteArray( attrId, ref bytearray ) )
                                    entry.SetAttribute( attrId, bytearray );
                                else
                                {
                                    throw new NullReferenceException( $"attrId={attrId} type=byte[]" );
                                }
                            }
                            else
                            {
                                byte bytevalue = 0;
                                if ( currentQbaseFile.getByte( attrId, ref bytevalue ) )
                                    entry.SetAttribute( attrId, bytevalue );
                                else
                                {
                                    throw new NullReferenceException( $"attrId={attrId} type=byte" );
                                }
                            }
                            break;

                        case qbDatatypeId.QB_QDT_STRING:
                            if ( attrId == 1604 ) // those values need to be treated as string list
                            {
                                // getStrArray supplies the array itself, so it starts as null.
                                string[] stringarray = null;
                                if ( currentQbaseFile.getStrArray( attrId, ref stringarray ) )
                                    entry.SetAttribute( attrId, stringarray );
                                else
                                {
                                    throw new NullReferenceException( $"attrId={attrId} type=string[]" );
                                }
                            }
                            else
                            {
                                string stringvalue = null;
                                if ( currentQbaseFile.getStr( attrId, ref stringvalue ) )
                                    entry.SetAttribute( attrId, stringvalue );
                                else
                                {
                                    throw new NullReferenceException( $"attrId={attrId} type=string" );
                                }
                            }
                            break;
                    }
                }

                return entry;
            }
        }

        /// <summary>
        /// Lists the attribute IDs that are on the active record but absent from entry, so SetEntry
        /// can delete them. Struct-typed attributes are never listed. Returns null when no iterator
        /// can be obtained.
        /// </summary>
        List<short> GetRemovedAttributes( Entry entry )
        {
            lock ( threadLock )
            {
                var listAttributes = new List<short>();

                CQbAttributeIterator attrIt = null;
                if ( !currentQbaseFile.getAttributeIterator( ref attrIt ) )
                    return null;
                int iNumAttribs = attrIt.nmbOfAttributes();
                for ( int ii = 0; ii < iNumAttribs; ii++ )
                {
                    short attrId = 0;
                    if ( !attrIt.getAttIdAt( ii, ref attrId ) )
                        continue;

                    qbDatatypeId qt = 0;
                    short shDim = 0;
                    short shArraySize = 0;
                    if ( !attrIt.getAttInfoAt( ii, ref attrId, ref qt, ref shDim, ref shArraySize ) )
                        continue;

                    // don't remove class infos
                    if ( ( entry.HasAttribute( attrId ) == false ) && ( qt != qbDatatypeId.QB_QDT_STRUCT ) )
                    {
                        listAttributes.Add( attrId );
                    }
                }

                return listAttributes;
            }
        }

        /// <summary>
        /// Sets an entry in the QPD.
        /// </summary>
        public bool SetEntry( Entry entry )
        {
            // The whole update runs under one lock so the active record stays the one being
            // edited.
            lock ( threadLock )
            {
                // first off, make sure this entry exists as current record
                if ( !HasEntry( entry.ClassID, entry.ID ) )
                { // need to create record first
                    if ( !CreateActiveRecord( entry.ClassID, entry.ID ) )
                        return false;
                }
                else
                {
                    if ( !SetActiveRecord( entry.ClassID, entry.ID ) )
                        return false;
                }

                bool retVal = true;

                // Stale attributes are removed first; a failed removal marks the result false, but
                // the loop goes on.
                foreach ( var attrId in GetRemovedAttributes( entry ) )
                {
                    if ( !RemovePropertyFromActiveRecord( attrId ) )
                        retVal = false;
                }
                // now replace into Group|Entry this attribute
                foreach ( var attr in entry.GetAttributes() )
                {
                    // Attributes without a value are removed rather than written, so leaving a
                    // value unset on the entry clears it in the record.
                    if ( attr.IsValueSet )
                    {
                        retVal &= SetPropertyToActiveRecord( attr );
                    }
                    else
                    {
                        retVal &= RemovePropertyFromActiveRecord( attr.AttributeID );
                    }
                }

                // finalize and save changes in Qbase
                if ( retVal )
                {
                    retVal &= currentQbaseFile.saveRec();
                }

                return retVal;
            }
        }

        /// <summary>
        /// Moves the QPD record to a new ID.
        /// </summary>
        /// <param name="classId">The class id.</param>
        /// <param name="currentRecordId">Current the record ID.</param>
        /// <param name="newRecordId">New record ID.</param>
        /// <returns><c>true</c> if successful; otherwise, <c>false</c>.</returns>
        public bool ChangeId( uint classId, string currentRecordId, string newRecordId )
        {
            // Refuses when newRecordId is already used in classId.
            if ( HasEntry( classId, newRecordId ) )
                return false; // new ID already exists in QPD file

            if ( !SetActiveRecord( classId, currentRecordId ) )
                return false; // current ID doesn't exist in QPD file

            // setObjId renames the active record, and saveRec stores it under the new ID.
            if ( !currentQbaseFile.setObjId( newRecordId ) )
                return false; // couldn't change ID

            return currentQbaseFile.saveRec();
        }

        /// <summary>
        /// Creates the active record and sets the QPD file into edit mode.
        /// </summary>
        /// <param name="classId">The class id.</param>
        /// <param name="recordId">The record id.</param>
        /// <returns><c>true</c> if successful; otherwise, <c>false</c>.</returns>
        bool CreateActiveRecord( uint classId, uint recordId )
        {
            // Creates the record, then fetches it back with fetchEqualRec so it becomes active.
            lock ( threadLock )
            {
                if ( !currentQbaseFile.createRec( classId, recordId ) )
                    return false;

                return SetActiveRecord( classId, recordId ); // read back record
            }
        }
        /// <summary>
        /// Returns createRec's result directly, with no fetch afterwards.
        /// </summary>
        bool CreateActiveRecord( uint classId, string recordId )
        {
            lock ( threadLock )
            {
                return currentQbaseFile.createRec( classId, recordId );
            }
        }

        /// <summary>
        /// Sets the active record.
        /// </summary>
        /// <returns><c>true</c> if successful; otherwise, <c>false</c>.</returns>
        /// <param name="classId">The group or part class id.</param>
        /// <param name="recordId">The group or part id.</param>
        bool SetActiveRecord( uint classId, uint recordId )
        {
            // Only selects the record through fetchEqualRec; nothing is read or written. The
            // string overload below does the same for string IDs.
            lock ( threadLock )
            {
                return currentQbaseFile.fetchEqualRec( classId, recordId );
            }
        }
        bool SetActiveRecord( uint classId, string recordId )
        {
            lock ( threadLock )
            {
                return currentQbaseFile.fetchEqualRec( classId, recordId );
            }
        }

        /// <summary>
        /// Gets the property.
        /// </summary>
        /// <returns>The property.</returns>
        /// <param name="classId">The entry class id.</param>
        /// <param name="id">The entry id.</param>
        /// <param name="attrId">The property id.</param>
        /// <param name="type">The expected type.</param>
        public ProductAttribute GetProperty( uint classId, string id, short attrId, Type type )
        {
            // The fetch and the read share one lock so the value comes from the requested record.
            lock ( threadLock )
            {
                if ( !SetActiveRecord( classId, id ) )
                    return null;
                return GetPropertyFromActiveRecord( attrId, type );
            }
        }

        /// <summary>
        /// Gets the backed up property.
        /// </summary>
        ProductAttribute GetPropertyFromActiveRecord( short attrId, Type type )
        {
            // A null type yields null rather than an exception.
            if ( type is null )
                return null;

            // The attribute's name comes from eaid.GetMCName for attrId.
            ProductAttribute attr = new ProductAttribute( attrId, eaid.GetMCName( attrId ) );
            bool successful;

            lock ( threadLock )
            {
                // simple type
                if ( type.IsSimpleTypeInQpd() )
                {
                    switch ( type.Name )
                    {
                        case nameof( Byte ):
                            byte byteval = 0;
                            successful = currentQbaseFile.getByte( attrId, ref byteval );
                            attr.SetValue( byteval );
                            break;
                        case nameof( Int16 ):
                            short shortval = 0;
                            successful = currentQbaseFile.getShort( attrId, ref shortval );
                            attr.SetValue( shortval );
                            break;
                        case nameof( Int32 ):
                            int intval = 0;
                            successful = currentQbaseFile.getLong( attrId, ref intval );
                            attr.SetValue( intval );
                            break;
                        case nameof( Int64 ):
                            int longval = 0; // NOTE longval actually is only handling 32-bit integers
                            successful = currentQbaseFile.getLong( attrId, ref longval );
                            attr.SetValue( (long)longval );
                            break;
                        // Unsigned and decimal types have no getter of their own: ushort is read
                        // with getShort, uint and ulong with getLong, decimal with getDouble, and
                        // the value is then cast.
                        case nameof( UInt16 ):
                            short ushortval = 0;
                            successful = currentQbaseFile.getShort( attrId, ref ushortval );
                            attr.SetValue( (ushort)ushortval );
                            break;
                        case nameof( UInt32 ):
                            int uintval = 0;
                            successful = currentQbaseFile.getLong( attrId, ref uintval );
                            attr.SetValue( (uint)uintval );
                            break;
                        case nameof( UInt64 ):
                            int ulongval = 0; // NOTE ulongval actually is only handling 32-bit integers
                            successful = currentQbaseFile.getLong( attrId, ref ulongval );
                            attr.SetValue( (ulong)ulongval );
                            break;
                        case nameof( Single ):
                            float floatval = 0;
                            successful = currentQbaseFile.getFloat( attrId, ref floatval );
                            attr.SetValue( floatval );
                            break;
                        case nameof( Double ):
                            double doubleval = 0;
                            successful = currentQbaseFile.getDouble( attrId, ref doubleval );
                            attr.SetValue( doubleval );
                            break;
                        case nameof( Decimal ):
                            double decimalval = 0;
                            successful = currentQbaseFile.getDouble( attrId, ref decimalval );
                            attr.SetValue( (decimal)decimalval );
                            break;
                        case nameof( String ):
                            string strval = null;
                            // A null string counts as a failed read even when getStr returned
                            // true.
                            successful = currentQbaseFile.getStr( attrId, ref strval ) && strval is object;
                            attr.SetValue( strval );
                            break;
                        default:
                            successful = false;
                            break;
                    }
                }
                // array
                else if ( type.IsArrayInQpd() )
                {
                    switch ( type.GetElementTypeInQpd().Name )
                    {
                        // A char[] is stored in Qbase as a string and turned back into chars with
                        // ToCharArray.
                        case nameof( Char ):
                            string strval = null;
                            successful = currentQbaseFile.getStr( attrId, ref strval ) && strval is object;
                            if ( strval is object )
                                attr.SetValue( strval.ToCharArray() );
                            else
                                attr.SetValue<char[]>( null );
                            break;
                        case nameof( Byte ):
                            byte[] bytearray = null;
                            successful = currentQbaseFile.getByteArray( attrId, ref bytearray ) && bytearray is object;
                            attr.SetValue( bytearray );
                            break;
                        case nameof( Int16 ):
                            short[] shortarray = null;
                            successful = currentQbaseFile.getShortArray( attrId, ref shortarray ) && shortarray is object;
                            attr.SetValue( shortarray );
                            break;
                        case nameof( Int32 ):
                            int[] intarray = null;
                            successful = currentQbaseFile.getLongArray( attrId, ref intarray ) && intarray is object;
                            attr.SetValue( intarray );
                            break;
                        case nameof( Int64 ):
                            int[] longarray = null;
                            successful = currentQbaseFile.getLongArray( attrId, ref longarray ) && longarray is object;
                            attr.SetValue( Array.ConvertAll( longarray, iv => (long)( iv ) ) );
                            break;
                        // The UInt16 array is read with getLongArray, while the scalar ushort case
                        // uses getShort.
                        case nameof( UInt16 ):
                            int[] ushortarray = null;
                            successful = currentQbaseFile.getLongArray( attrId, ref ushortarray ) && ushortarray is object;
                            attr.SetValue( Array.ConvertAll( ushortarray, iv => (ushort)( iv ) ) );
                            break;
                        case nameof( UInt32 ):
                            int[] uintarray = null;
                            successful = currentQbaseFile.getLongArray( attrId, ref uintarray ) && uintarray is object;
                            attr.SetValue( Array.ConvertAll( uintarray, iv => (uint)( iv ) ) );
                            break;
                        case nameof( UInt64 ):
                            int[] ulongarray = null;
                            successful = currentQbaseFile.getLongArray( attrId, ref ulongarray ) && ulongarray is object;
                            attr.SetValue( Array.ConvertAll( ulongarray, ulv => (ulong)( ulv ) ) );
                            break;
                        case nameof( Single ):
                            float[] floatarray = null;
                            successful = currentQbaseFile.getFloatArray( attrId, ref floatarray ) && floatarray is object;
                            attr.SetValue( floatarray );
                            break;
                        case nameof( Double ):
                            double[] doublearray = null;
                            successful = currentQbaseFile.getDoubleArray( attrId, ref doublearray ) && doublearray is object;
                            attr.SetValue( doublearray );
                            break;
                        case nameof( Decimal ):
                            double[] decimalarray = null;
                            successful = currentQbaseFile.getDoubleArray( attrId, ref decimalarray ) && decimalarray is object;
                            attr.SetValue( Array.ConvertAll( decimalarray, dv => (decimal)dv ) );
                            break;
                        case nameof( String ):
                            string[] strarray = null;
                            successful = currentQbaseFile.getStrArray( attrId, ref strarray ) && ( strarray is object );
                            attr.SetValue( strarray );
                            break;
                        default:
                            // first try to get the complex type for this attribute
                            var attrType = eaid.TryGetComplexTypeForAttribute( attrId, false );
                            var objsVal = currentQbaseFile.getStructArray( attrId, attrType );
                            successful = objsVal is object;
                            // Is is always an array, using a non-array type will cause a crash
                            attr.SetValue(objsVal, type );
                            break;
                    }
                }
                // complex type
                else if ( type.IsComplexTypeInQpd() )
                {
                    // A single struct; a null result counts as a failed read.
                    object objVal = currentQbaseFile.getStruct( attrId, type );
                    successful = objVal is object;
                    attr.SetValue( objVal, type );
                }
                else
                    throw new NotSupportedException( string.Format( "Type {0} is not supported.", type.Name ) );
            }

            // A failed read discards the attribute, so the caller gets null rather than an
            // attribute holding a default value.
            if ( !successful )
                attr = null;

            return attr;
        }

        /// <summary>
        /// Sets the property.
        /// </summary>
        /// <returns><c>true</c> if the property was set; otherwise, <c>false</c>.</returns>
        /// <param name="classId">Class id of the entry.</param>
        /// <param name="id">The entry id.</param>
        /// <param name="prodAttr">The product property.</param>
        public bool SetProperty( uint classId, string id, ProductAttribute prodAttr )
        {
            // Writes only this attribute and leaves the record's other attributes untouched;
            // saveRec runs only if the write succeeded.
            lock ( threadLock )
            {
                if ( !SetActiveRecord( classId, id ) ) // sets was not able to set the active record
                    return false;
                if ( !SetPropertyToActiveRecord( prodAttr ) ) // the attribute could not be set to the active record
                    return false;

                var success = currentQbaseFile.saveRec();

                return success;
            }
        }

        /// <summary>
        /// &amp;= always evaluates its right side, so every attribute is tried even after a
        /// failure. saveRec also runs regardless, so the successful writes are stored while the
        /// return value is false.
        /// </summary>
        public bool SetProperties( uint classID, string id, List<ProductAttribute> attributes )
        {
            lock ( threadLock )
            {
                if ( !SetActiveRecord( classID, id ) )
                    return false;

                bool retVal = true;
                foreach ( ProductAttribute prodAttr in attributes )
                {
                    retVal &= SetPropertyToActiveRecord( prodAttr );
                }

                retVal &= currentQbaseFile.saveRec();

                return retVal;
            }
        }
        /// <summary>
        /// Sets the active record property.
        /// </summary>
        /// <returns><c>true</c> if the property was set; otherwise, <c>false</c>.</returns>
        /// <param name="prodAttr">The product property.</param>
        bool SetPropertyToActiveRecord( ProductAttribute prodAttr )
        {
            // Without a Type there is nothing to dispatch on, so false is returned.
            if ( prodAttr.Type is null )
                return false;

            lock ( threadLock )
            {
                // simple type
                if ( prodAttr.IsSimpleType )
                {
                    switch ( prodAttr.Type.Name )
                    {
                        case nameof( Byte ):
                            return currentQbaseFile.setByte( prodAttr.AttributeID, prodAttr.GetValue<byte>() );
                        case nameof( Int16 ):
                            return currentQbaseFile.setShort( prodAttr.AttributeID, prodAttr.GetValue<short>() );
                        case nameof( Int32 ):
                            return currentQbaseFile.setLong( prodAttr.AttributeID, prodAttr.GetValue<int>() );
                        case nameof( Int64 ):
                            // 64-bit and unsigned values go through the 32-bit setLong or 16-bit
                            // setShort with a cast to that storage type, and decimal through
                            // setDouble; GetPropertyFromActiveRecord casts them back when reading.
                            return currentQbaseFile.setLong( prodAttr.AttributeID, (int)prodAttr.GetValue<long>() );
                        case nameof( UInt16 ):
                            return currentQbaseFile.setShort( prodAttr.AttributeID, (short)prodAttr.GetValue<ushort>() );
                        case nameof( UInt32 ):
                            return currentQbaseFile.setLong( prodAttr.AttributeID, (int)prodAttr.GetValue<uint>() );
                        case nameof( UInt64 ):
                            return currentQbaseFile.setLong( prodAttr.AttributeID, (int)prodAttr.GetValue<ulong>() );
                        case nameof( Single ):
                            return currentQbaseFile.setFloat( prodAttr.AttributeID, prodAttr.GetValue<float>() );
                        case nameof( Double ):
                            return currentQbaseFile.setDouble( prodAttr.AttributeID, prodAttr.GetValue<double>() );
                        case nameof( Decimal ):
                            return currentQbaseFile.setDouble( prodAttr.AttributeID, (double)prodAttr.GetValue<decimal>() );
                        case nameof( String ):
                            return currentQbaseFile.setStr( prodAttr.AttributeID, prodAttr.GetValue<string>() );
                    }
                    throw new NotSupportedException( string.Format( "Unsupported primitive or value type (attrId={0} type={1})", prodAttr.AttributeID, prodAttr.Type ) );
                }
                // array
                else if ( prodAttr.IsArray )
                {
                    switch ( prodAttr.ElementType.Name )
                    {
                        case nameof( Byte ):
                            return currentQbaseFile.setByteArray( prodAttr.AttributeID, prodAttr.GetValue<byte[]>() );
                        case nameof( Int16 ):
                            return currentQbaseFile.setShortArray( prodAttr.AttributeID, prodAttr.GetValue<short[]>() );
                        case nameof( Int32 ):
                            return currentQbaseFile.setLongArray( prodAttr.AttributeID, prodAttr.GetValue<int[]>() );
                        case nameof( Int64 ):
                            return currentQbaseFile.setLongArray( prodAttr.AttributeID, Array.ConvertAll( prodAttr.GetValue<long[]>(), lv => (int)( lv ) ) );
                        case nameof( UInt16 ):
                            return currentQbaseFile.setShortArray( prodAttr.AttributeID, Array.ConvertAll( prodAttr.GetValue<ushort[]>(), lv => (short)( lv ) ) );
                        case nameof( UInt32 ):
                            return currentQbaseFile.setLongArray( prodAttr.AttributeID, Array.ConvertAll( prodAttr.GetValue<uint[]>(), lv => (int)( lv ) ) );
                        case nameof( UInt64 ):
                            return currentQbaseFile.setLongArray( prodAttr.AttributeID, Array.ConvertAll( prodAttr.GetValue<ulong[]>(), lv => (int)( lv ) ) );
                        case nameof( Single ):
                            return currentQbaseFile.setFloatArray( prodAttr.AttributeID, prodAttr.GetValue<float[]>() );
                        case nameof( Double ):
                            return currentQbaseFile.setDoubleArray( prodAttr.AttributeID, prodAttr.GetValue<double[]>() );
                        case nameof( Decimal ):
                            return currentQbaseFile.setDoubleArray( prodAttr.AttributeID, Array.ConvertAll( prodAttr.GetValue<decimal[]>(), lv => (double)( lv ) ) );
                        case nameof( String ):
                            return currentQbaseFile.setStrArray( prodAttr.AttributeID, prodAttr.GetValue<string[]>() );
                    }
                    // Array element types not listed in the switch are written as struct arrays,
                    // with the value taken as object[].
                    return currentQbaseFile.setStructArray( prodAttr.AttributeID, prodAttr.GetValue<object[]>() );
                }
                // complex type
                else if ( prodAttr.IsComplexType )
                {
                    return currentQbaseFile.setStruct( prodAttr.AttributeID, prodAttr.GetValue<object>() );
                }
                throw new NotSupportedException( string.Format( "Unsupported type (attrId={0} type={1})", prodAttr.AttributeID, prodAttr.Type ) );
            }
        }

        /// <summary>
        /// Removes the properties.
        /// </summary>
        /// <returns>The properties.</returns>
        /// <param name="classId">The entry class id.</param>
        /// <param name="id">The entry id.</param>
        /// <param name="attrIds">The ids of the attributes.</param>
        public bool RemoveProperties( uint classId, string id, ICollection<short> attrIds )
        {
            // Stops at the first failed removal and returns false without saving, so earlier
            // removals are not saved by this call.
            lock ( threadLock )
            {
                if ( !SetActiveRecord( classId, id ) )
                    return false;

                foreach ( short attrId in attrIds )
                {
                    if ( !RemovePropertyFromActiveRecord( attrId ) )
                        return false;
                }

                return currentQbaseFile.saveRec();
            }
        }

        /// <summary>
        /// Removes the property.
        /// </summary>
        /// <returns><c>true</c>, if the property was removed, <c>false</c> otherwise.</returns>
        /// <param name="classId">The entry class id.</param>
        /// <param name="id">The entry id.</param>
        /// <param name="attrId">The attribute id.</param>
        public bool RemoveProperty( uint classId, string id, short attrId )
        {
            lock ( threadLock )
            {
                if ( !SetActiveRecord( classId, id ) )
                    return false;

                // The record is saved only if the removal reported success.
                bool retVal = RemovePropertyFromActiveRecord( attrId );

                if ( retVal )
                    retVal = currentQbaseFile.saveRec();

                return retVal;
            }
        }

        /// <summary>
        /// Acts on the active record only; it neither fetches nor saves.
        /// </summary>
        bool RemovePropertyFromActiveRecord( short attrId )
        {
            lock ( threadLock )
            {
                bool retVal = true;
                // remove even non-existing attribute won't cause any harm
                if ( !currentQbaseFile.removeAttribute( attrId ) )
                {
                    // if delete failed for some reason then check if attr really doesn't exist
                    // if so we continue and don't return error to caller
                    CQbAttributeIterator attrIt = new CQbAttributeIterator();
                    retVal = currentQbaseFile.getAttributeIterator( ref attrIt );
                    if ( retVal )
                    {
                        int i = 0;
                        short id = 0;
                        // The walk ends when getAttIdAt fails or yields an ID of 0 or below.
                        while ( attrIt.getAttIdAt( i++, ref id ) && id > 0 )
                        {
                            if ( id == attrId )
                            {
                                retVal = false;
                                break;
                            }
                        }
                    }
                }
                return retVal;
            }
        }
        #endregion

        #region Copy property
        /// <summary>
        /// Copies one attribute value between records, picking the copy path by the same type
        /// classes as the getters. Zero class IDs, empty IDs, or a type in no class return false.
        /// No copy helper calls saveRec; each ends with the target record active after its setter
        /// call.
        /// </summary>
        public bool CopyProperty( uint fromClass, string fromID, uint toClass, string toID, short attID, Type type )
        {
            if ( fromClass > 0u && !string.IsNullOrEmpty( fromID ) && toClass > 0u && !string.IsNullOrEmpty( toID ) )
            {
                lock ( threadLock )
                {
                    // simple type
                    if ( type.IsSimpleTypeInQpd() )
                    {
                        return CopyPrimitive( fromClass, fromID, toClass, toID, attID, type );
                    }
                    // array
                    else if ( type.IsArrayInQpd() )
                    {
                        return CopyArray( fromClass, fromID, toClass, toID, attID, type );
                    }
                    // complex type
                    else if ( type.IsComplexTypeInQpd() )
                    {
                        return CopyObject( fromClass, fromID, toClass, toID, attID, type );
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Reads from the source record, then moves the cursor to the target before writing, so the
        /// value is held in a local between the two fetches. A failed source read returns false at
        /// once; a failed target fetch falls out of the switch to the final false.
        /// </summary>
        bool CopyPrimitive( uint fromClass, string fromID, uint toClass, string toID, short attID, Type type )
        {
            if ( !SetActiveRecord( fromClass, fromID ) )
                return false;

            switch ( type.Name )
            {
                // Char is not copied and reports false.
                case nameof( Char ):
                    return false;
                case nameof( Byte ):
                    {
                        byte value = 0;
                        if ( currentQbaseFile.getByte( attID, ref value ) )
                        {
                            if ( SetActiveRecord( toClass, toID ) )
                            {
                                return currentQbaseFile.setByte( attID, value );
                            }
                        }
                        else
                            return false;
                    }
                    break;
                // Types that share a Qbase storage type share a case: Int16 and UInt16 through
                // short, the 32- and 64-bit integers through int, Double and Decimal through
                // double.
                case nameof( Int16 ):
                case nameof( UInt16 ):
                    {
                        short value = 0;
                        if ( currentQbaseFile.getShort( attID, ref value ) )
                        {
                            if ( SetActiveRecord( toClass, toID ) )
                            {
                                return currentQbaseFile.setShort( attID, value );
                            }
                        }
                        else
                            return false;
                    }
                    break;
                case nameof( Int32 ):
                case nameof( Int64 ):
                case nameof( UInt32 ):
                case nameof( UInt64 ):
                    {
                        int value = 0;
                        if ( currentQbaseFile.getLong( attID, ref value ) )
                        {
                            if ( SetActiveRecord( toClass, toID ) )
                            {
                                return currentQbaseFile.setLong( attID, value );
                            }
                        }
                        else
                            return false;
                    }
                    break;
                case nameof( Single ):
                    {
                        float value = 0;
                        if ( currentQbaseFile.getFloat( attID, ref value ) )
                        {
                            if ( SetActiveRecord( toClass, toID ) )
                            {
                                return currentQbaseFile.setFloat( attID, value );
                            }
                        }
                        else
                            return false;
                    }
                    break;
                case nameof( Double ):
                case nameof( Decimal ):
                    {
                        double value = 0;
                        if ( currentQbaseFile.getDouble( attID, ref value ) )
                        {
                            if ( SetActiveRecord( toClass, toID ) )
                            {
                                return currentQbaseFile.setDouble( attID, value );
                            }
                        }
                        else
                            return false;
                    }
                    break;
                case nameof( String ):
                    {
                        string value = null;
                        if ( currentQbaseFile.getStr( attID, ref value ) && value is object )
                        {
                            if ( SetActiveRecord( toClass, toID ) )
                            {
                                return currentQbaseFile.setStr( attID, value );
                            }
                        }
                        else
                            return false;
                    }
                    break;
                default:
                    // Any other type is copied as one struct through getStruct and setStruct.
                    object structValue = currentQbaseFile.getStruct( attID, type );
                    if ( structValue is object && SetActiveRecord( toClass, toID ) )
                        return currentQbaseFile.setStruct( attID, structValue );
                    else
                        return false;
            }
            return false;
        }

        /// <summary>
        /// Works like CopyPrimitive but on arrays, switching on the element type from
        /// Type.GetElementType.
        /// </summary>
        bool CopyArray( uint fromClass, string fromID, uint toClass, string toID, short attID, Type type )
        {
            if ( !SetActiveRecord( fromClass, fromID ) )
                return false;

            type = type.GetElementType();

            switch ( type.Name )
            {
                // char[] values are stored as a Qbase string, so they are copied with getStr and
                // setStr.
                case nameof( Char ):
                    {
                        string values = null;
                        if ( currentQbaseFile.getStr( attID, ref values ) && values is object )
                        {
                            if ( SetActiveRecord( toClass, toID ) )
                            {
                                return currentQbaseFile.setStr( attID, values );
                            }
                        }
                        else
                            return false;
                    }
                    break;
                case nameof( Byte ):
                    {
                        byte[] values = null;
                        if ( currentQbaseFile.getByteArray( attID, ref values ) && values is object )
                        {
                            if ( SetActiveRecord( toClass, toID ) )
                            {
                                return currentQbaseFile.setByteArray( attID, values );
                            }
                        }
                        else
                            return false;
                    }
                    break;
                case nameof( Int16 ):
                case nameof( UInt16 ):
                    {
                        short[] values = null;
                        if ( currentQbaseFile.getShortArray( attID, ref values ) && values is object )
                        {
                            if ( SetActiveRecord( toClass, toID ) )
                            {
                                return currentQbaseFile.setShortArray( attID, values );
                            }
                        }
                        else
                            return false;
                    }
                    break;
                case nameof( Int32 ):
                case nameof( Int64 ):
                case nameof( UInt32 ):
                case nameof( UInt64 ):
                    {
                        int[] values = null;
                        if ( currentQbaseFile.getLongArray( attID, ref values ) && values is object )
                        {
                            if ( SetActiveRecord( toClass, toID ) )
                            {
                                return currentQbaseFile.setLongArray( attID, values );
                            }
                        }
                        else
                            return false;
                    }
                    break;
                case nameof( Single ):
                    {
                        float[] values = null;
                        if ( currentQbaseFile.getFloatArray( attID, ref values ) && values is object )
                        {
                            if ( SetActiveRecord( toClass, toID ) )
                            {
                                return currentQbaseFile.setFloatArray( attID, values );
                            }
                        }
                        else
                            return false;
                    }
                    break;
                case nameof( Double ):
                case nameof( Decimal ):
                    {
                        double[] values = null;
                        if ( currentQbaseFile.getDoubleArray( attID, ref values ) && values is object )
                        {
                            if ( SetActiveRecord( toClass, toID ) )
                            {
                                return currentQbaseFile.setDoubleArray( attID, values );
                            }
                        }
                        else
                            return false;
                    }
                    break;
                case nameof( String ):
                    {
                        string[] values = null;
                        if ( currentQbaseFile.getStrArray( attID, ref values ) && values is object )
                        {
                            if ( SetActiveRecord( toClass, toID ) )
                            {
                                return currentQbaseFile.setStrArray( attID, values );
                            }
                        }
                        else
                            return false;
                    }
                    break;
                default:
                    // Other element types are copied as struct arrays of that element type.
                    Array structValues = currentQbaseFile.getStructArray( attID, type );
                    if ( structValues is object && SetActiveRecord( toClass, toID ) )
                        return currentQbaseFile.setStructArray( attID, structValues );
                    else
                        return false;
            }

            return false;
        }

        /// <summary>
        /// Strings are copied as strings and anything else as a single struct; a failed string read
        /// or target fetch ends in false.
        /// </summary>
        bool CopyObject( uint fromClass, string fromID, uint toClass, string toID, short attID, Type type )
        {
            if ( !SetActiveRecord( fromClass, fromID ) )
                return false;
            switch ( type.Name )
            {
                case nameof( String ):
                    {
                        string value = null;
                        if ( currentQbaseFile.getStr( attID, ref value ) && value is object )
                        {
                            if ( SetActiveRecord( toClass, toID ) )
                            {
                                return currentQbaseFile.setStr( attID, value );
                            }
                        }
                    }
                    break;
                default:
                    object structValue = currentQbaseFile.getStruct( attID, type );
                    if ( structValue is object && SetActiveRecord( toClass, toID ) )
                        return currentQbaseFile.setStruct( attID, structValue );
                    else
                        return false;
            }
            return false;
        }

        #endregion

        string GetVariantId()
        {
            return default; // not present in QPD.DDQ
        }

        #region Static methods

        /// <summary>
        /// Gets the ECL2 class id for the specified part class id.
        /// </summary>
        /// <returns>The QPD class id.</returns>
        /// <param name="pcid">Part class id.</param>
        public static uint GetClassID( MagiQpdSrv.partClassId pcid )
        {
            // Conversion is done entirely by MagiQpdSrv.QpdSrv; this and GetPartClassID are
            // inverse lookups.
            return MagiQpdSrv.QpdSrv.pcIdToQpdClassId( pcid );
        }

        /// <summary>
        /// Gets the part class id for the specified QPD class id.
        /// </summary>
        /// <returns>The part class id.</returns>
        /// <param name="cid">QPD class id.</param>
        public static MagiQpdSrv.partClassId GetPartClassID( uint cid )
        {
            return MagiQpdSrv.QpdSrv.qpdClassIdToPcId( cid );
        }

        /// <summary>
        /// Maps a Qbase data type to the CLR type used for an attribute. QB_QDT_IGNORE gives null,
        /// and the struct-like types throw NotSupportedException. Types without a case, such as
        /// QB_QDT_UNKNOWN and QB_QDT_TABLE, throw ArgumentOutOfRangeException.
        /// </summary>
        public static Type GetType( short Key, qbDatatypeId dataType )
        {
            switch ( dataType )
            {
                case qbDatatypeId.QB_QDT_STRUCT:
                case qbDatatypeId.QB_QDT_RECTABLE:
                case qbDatatypeId.QB_QDT_PARTCLASS:
                    throw new NotSupportedException( $"The data type {dataType} is not supported." );
                case qbDatatypeId.QB_QDT_DOUBLE:
                    return typeof( Double );
                case qbDatatypeId.QB_QDT_FLOAT:
                    return typeof( Single );
                case qbDatatypeId.QB_QDT_INT:
                    return typeof( Int32 );
                case qbDatatypeId.QB_QDT_SHORT:
                    return typeof( Int16 );
                case qbDatatypeId.QB_QDT_BYTE:
                    return typeof( Byte );
                case qbDatatypeId.QB_QDT_STRING:
                    return typeof( String );
                case qbDatatypeId.QB_QDT_IGNORE:
                    return default;
                default:
                    throw new ArgumentOutOfRangeException( nameof( dataType ), dataType, null );
            }
        }
        #endregion

        public Stream GetAttachment( uint classId, string recordId )
        {
            // getAttachment fills the new MemoryStream passed by ref after the record is fetched;
            // the returned stream belongs to the caller.
            MemoryStream PDFStream = new MemoryStream();
            this.SetActiveRecord( classId, recordId );
            this.currentQbaseFile.getAttachment( ref PDFStream );
            return PDFStream;
        }
    }
}
